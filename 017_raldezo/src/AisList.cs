/*
 * Parses a JSON document whose "aisinfos" array becomes the list of database entries. It also
 * keeps the raw JSON text it was parsed from, which Source exposes read-only.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace raldezo
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AisList : IDisposable
    {
        [JsonIgnore]
        string _source
        {
            get;
            set;
        }

        [JsonIgnore]
        public string Source
        {
            get { return _source; }
        }

        [JsonProperty("aisinfos")]
        public List<Aisinfo> ListDatabases
        {
            get;
            set;
        }

        public AisList()
        {
            ListDatabases = new List<Aisinfo>();
        }

        public void Dispose()
        {
            // Dispose only empties the list; nothing else is released.
            ListDatabases?.Clear();
        }

        public static AisList LoadFromJson(string myJsonResponse)
        {
            AisList retval = JsonConvert.DeserializeObject<AisList>(myJsonResponse);
            // _source is JsonIgnore, so deserialization leaves it unset. It is filled here from
            // the input text after parsing.
            retval._source = myJsonResponse;
            return retval;
        }
    }
}
