using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
    /// <summary>
    /// Souhrn vybraného protokolu v přehledu: údaje řádku a stav, čísla a časy z detailu protokolu (JSON).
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
                foreach (var name in new[] { "pozadavekid", "odpovedid", "csszevidcislo", "casovaznacka" })
                {
                    if (JsonTool.SelectValue(rowData.DetailJson, name, out string value) && !string.IsNullOrEmpty(value))
                        sb.AppendLine($"{name}: {value}");
                }
            }
            lblSummary.Text = sb.ToString();
        }
    }
}
