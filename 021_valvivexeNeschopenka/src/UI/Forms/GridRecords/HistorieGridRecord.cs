/*
 * Wraps one JSON history entry as a read-only grid row. The constructor reads the timestamp, state
 * code, user id, request id and response id from the token, and Stav turns the one-letter state
 * code into a Czech display label. Fields missing from the JSON keep their empty-string defaults.
 */
using System;
using System.Runtime.InteropServices;
using valvivex.eNeschopenka.Tools.UI.Common;
using Newtonsoft.Json.Linq;

namespace valvivex.eNeschopenka.UI.Forms.GridRecords
{
    [ComVisible(false)]
    public class HistorieGridRecord : IHistorieGridRecord
    {
        public string Stav
        {
            get
            {
                // Unknown codes show "???", and so does the empty default left when the JSON had
                // no "stav".
                switch (_stav)
                {
                    case "S": return "Odesíláno";
                    case "F": return "Chyba";
                    case "O": return "OK";
                    case "B": return "Blokováno";
                    case "X": return "Blokováno automatem";
                    case "P": return "Vytištěno";
                    case "E": return "Exportováno";
                    default: return "???";
                }
            }
        }

        public string StavId
        {
            get => _stav;
            set => _stav = value;
        }

        public string Datum { get; private set; } = "";

        public string IdUzivatele { get; private set; } = "";

        public string PozadavekId { get; private set; } = "";

        public string OdpovedId { get; private set; } = "";

        private string _stav { get; set; } = "";

        /// <summary>
        /// data must be a JObject, or the casts throw InvalidCastException. Each property is
        /// assigned only when SelectValue reports success.
        /// </summary>
        public HistorieGridRecord(JToken data)
        {
            DateTime mutableDatum;
            if (JsonTool.SelectValue((JObject)data, "casovaznacka", out mutableDatum))
                Datum = mutableDatum.ToString();

            // mutableStav is reused as the out target for all four string fields.
            string mutableStav;
            if (JsonTool.SelectValue((JObject)data, "stav", out mutableStav))
            {
                _stav = mutableStav;
            }

            if (JsonTool.SelectValue((JObject)data, "idaisuzivatel", out mutableStav))
            {
                IdUzivatele = mutableStav;
            }

            if (JsonTool.SelectValue((JObject)data, "pozadavekid", out mutableStav))
            {
                PozadavekId = mutableStav;
            }

            if (JsonTool.SelectValue((JObject)data, "odpovedid", out mutableStav))
            {
                OdpovedId = mutableStav;
            }
        }
    }
}
