/*
 * Holds the settings for one call to the VALVIVEX server: service name, JSON body, timeout, URL,
 * HTTP method and an optional Invoke value. WsConnectFaktory fills it in and passes it to
 * WsSender.Send.
 */
namespace valvivex.eNeschopenka {
    using Newtonsoft.Json.Linq;
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    [ComVisible(false)]
    class ValvivexServerRequest : IDisposable {
        public ValvivexServerRequest(CancellationTokenSource tokenSource, string serviceName) {
            this.TokenSource = tokenSource;
            ServiceName = serviceName;
        }
        public CancellationTokenSource TokenSource { get; private set; }
        public string ServiceName { get; private set; }
        public JObject RequestJsonData { get; set; }

        /// <summary>
        /// 20000 ms unless set, and WsConnectFaktory always overwrites it.
        /// </summary>
        public int Timeout { get; set; } = 20000;

        public string ServerUrl { get; set; } = @"\127.0.0.1:12343";

        public string Method { get; set; } = "POST";

        public string Invoke { get; set; }

        public bool Disposing { get; private set; } = false;

        /// <summary>
        /// Drops the token source without cancelling or disposing it. It also empties
        /// RequestJsonData, which WsConnectFaktory sets to the caller's own JObject, so that object
        /// is emptied too.
        /// </summary>
        public void Dispose() {
            if (Disposing) {
                return;
            }
            Disposing = true;
            this.TokenSource = null;
            if (this.RequestJsonData != null) {
                this.RequestJsonData.RemoveAll();
                this.RequestJsonData = null;
            }
        }
    }
}
