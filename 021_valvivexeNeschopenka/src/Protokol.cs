/*
 * Holds one submission protocol record whose properties map to lowercase JSON keys through
 * Json.NET attributes, so a server JSON object can be read into it or written from it. AddXml then
 * fills the state and the two XML payloads from a separate JSON object, decoding them from Base64.
 * The object may own a SOAP contract, which Dispose releases, so instances that carry one should
 * be disposed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class Protokol : IDisposable
    {
        [JsonProperty(PropertyName = "idprotokol")]
        public int IdProtokol
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "ico")]
        public string Ico
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "casovaznacka")]
        public DateTime CasovaZnacka
        {
            get
            {
                return this._casovaznacka;
            }
            set
            {
                this._casovaznacka = value;
            }
        }

        [JsonProperty(PropertyName = "idaisuzivatel")]
        public string IdAisUzivatele
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as an empty string so it is not null before AddXml or deserialization replaces
        /// it; CsszXml follows the same rule.
        /// </summary>
        [JsonProperty(PropertyName = "aisXml")]
        public string AisXml
        {
            get;
            set;
        } = "";

        [JsonProperty(PropertyName = "cislodpn")]
        public string CisloDpn
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "csszevidcislo")]
        public string CsszEvidCislo
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "csszXml")]
        public string CsszXml
        {
            get;
            set;
        } = "";

        [JsonProperty(PropertyName = "typpodani")]
        public string TypPodani
        {
            get;
            set;
        }

        /// <summary>
        /// XmlIgnore keeps this live service client out of XmlSerializer output; it is released in
        /// Dispose.
        /// </summary>
        [XmlIgnore]
        public ISoapConsumerContract Contract
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "datumpodani")]
        public DateTime DatumPodani
        {
            get
            {
                return _datumpodani;
            }
            set
            {
                _datumpodani = value;
            }
        }

        [JsonProperty(PropertyName = "rc")]
        public string Rc
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "stav")]
        public string Stav
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "icpe")]
        public string Icpe
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "lekar")]
        public string Lekar
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "jmeno")]
        public string Jmeno
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "prijmeni")]
        public string Prijmeni
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "cinnost")]
        public string Cinnost
        {
            get;
            set;
        }

        /// <summary>
        /// Both date fields start at 1 January 1900; DateTime.Parse reads the string with the
        /// current culture, and since day and month are both 1 the result is the same in day-first
        /// or month-first order.
        /// </summary>
        private DateTime _casovaznacka = DateTime.Parse("1.1.1900");
        private DateTime _datumpodani = DateTime.Parse("1.1.1900");

        public void Dispose()
        {
            // Null-conditional, so disposing a record that never received a contract does nothing.
            Contract?.Dispose();
        }

        public void AddXml(JObject json)
        {
            string val;

            // The same local is reused for each key, so each assignment takes the value read by
            // the call just before it.
            JsonTool.SelectValue(json, "stav", out val);
            Stav = val;

            JsonTool.SelectValue(json, "xmlais", out val);
            AisXml = Base64.Decode(val);

            JsonTool.SelectValue(json, "xmlcssz", out val);
            CsszXml = Base64.Decode(val);
        }
    }
}
