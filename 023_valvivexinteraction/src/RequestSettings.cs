using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    /// <summary>
    /// Nastavení jednoho požadavku na server (metoda API, data, hlavičky, časový limit, formulář čekání).
    /// </summary>
    [ComVisible(false)]
    public class RequestSettings : IDisposable
    {
        public bool ShowWaitForm { get; set; }
        public int DelayCancelButtonSec { get; set; }
        public string ApiMethod { get; set; }
        public bool DataIsJArray { get; set; }
        /// <summary> Časový limit v ms </summary>
        public int TimeOut { get; set; } = 30000;
        public JObject Json { get; set; }
        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
        public string ContentType { get; set; } = "application/json";
        public RequestMethod RequestMethod { get; set; } = RequestMethod.POST;

        public void Dispose()
        {
            Json = null;
            Headers.Clear();
        }
    }
}
