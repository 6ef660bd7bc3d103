/*
 * Describes one entry of the "aisinfos" JSON array, with each property mapped from one JSON key to
 * a string. Ids such as "dbid" therefore stay as text, "doc" maps to DbDescription and
 * "applicationinfo" maps to Manifest.
 */
using Newtonsoft.Json;

namespace raldezo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Aisinfo
    {
        [JsonProperty("aistype")]
        public string AisType
        {
            get;
            set;
        }

        [JsonProperty("aisurl")]
        public string AisUrl
        {
            get;
            set;
        }

        [JsonProperty("dbid")]
        public string DbId
        {
            get;
            set;
        }

        [JsonProperty("dbname")]
        public string DbName
        {
            get;
            set;
        }

        [JsonProperty("doc")]
        public string DbDescription
        {
            get;
            set;
        }

        [JsonProperty("applicationinfo")]
        public string Manifest
        {
            get;
            set;
        }

        /// <summary>
        /// Json.NET creates instances through this parameterless constructor and then sets
        /// properties by their JsonProperty keys.
        /// </summary>
        public Aisinfo()
        {
        }
    }
}
