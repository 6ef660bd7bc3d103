using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace valvivex.eNeschopenka.UI.Forms
{
    /// <summary>
    /// Souhrn vybraného protokolu v přehledu: údaje řádku a z detailu protokolu (JSON) evidenční číslo ČSSZ, čas
    /// poslední změny a poslední záznam historie (stav, požadavek a odpověď ČSSZ).
    /// </summary>
    [ComVisible(false)]
    public class CtnSeznamSummary : UserControl
    {
        private readonly Label lblSummary = new Label { Dock = DockStyle.Fill };

        public CtnSeznamSummary()
        {
            Controls.Add(lblSummary);
        }

        /// <summary>Text souhrnu, jak je zobrazen.</summary>
        public string SummaryText => lblSummary.Text;

        public void ReadFromJson(SeznamGridRecord rowData)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Protokol {rowData.ProtokolID}: {rowData.TypPodani}, stav {rowData.Stav}");
            sb.AppendLine($"Pacient: {rowData.Pacient}  RČ: {rowData.RC}  IČPE: {rowData.Icpe}");
            if (rowData.DetailJson != null)
            {
                if (JsonTool.SelectValue(rowData.DetailJson, "csszevidcislo", out string cislo) && !string.IsNullOrEmpty(cislo))
                    sb.AppendLine($"Evidenční číslo ČSSZ: {cislo}");
                if (JsonTool.SelectValue(rowData.DetailJson, "casovaznacka", out string cas) && !string.IsNullOrEmpty(cas))
                    sb.AppendLine($"Časová značka: {cas}");
                // historie je seřazena od posledního záznamu (jako v detailu protokolu)
                if (rowData.DetailJson.SelectToken("historie")?.FirstOrDefault() is JObject posledni)
                {
                    foreach (var (name, text) in new[] { ("stav", "Poslední stav"), ("pozadavekid", "Požadavek ČSSZ"), ("odpovedid", "Odpověď ČSSZ") })
                    {
                        if (JsonTool.SelectValue(posledni, name, out string value) && !string.IsNullOrEmpty(value))
                            sb.AppendLine($"{text}: {value}");
                    }
                }
            }
            lblSummary.Text = sb.ToString();
        }
    }
}
