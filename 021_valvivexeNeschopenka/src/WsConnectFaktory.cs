/*
 * Calls one service on the VALVIVEX server, returns its JSON answer and keeps the status code and
 * message of the last call. It first checks that a server name is configured and that the
 * eNeschopenka module version is at least 1. It then builds a ValvivexServerRequest and runs
 * WsSender.Send through a delegate's BeginInvoke, waiting without a limit for it to finish.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.logger;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading;

    [ComVisible(false)]
    public class WsConnectFaktory : IDisposable {
        /// <summary>
        /// NoContent until a call completes.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; } = HttpStatusCode.NoContent;

        public string Message { get; private set; } = "";

        private IAsyncResult asyncResult {
            get;
            set;
        }

        private object callback {
            get;
            set;
        }

        private delegate ValvivexServerResult SenderCallback(ValvivexServerRequest request);

        /// <summary>
        /// Only drops the references to the last delegate and async result.
        /// </summary>
        public void Dispose() {
            if (callback != null) {
                callback = null;
            }
            if (asyncResult != null) {
                asyncResult = null;
            }
        }

        /// <summary>
        /// timeOut goes into the request, not into the wait below.
        /// </summary>
        public JObject CallWebServiceValvivexServer(string serviceName, JObject jsonData, int timeOut = 60000, bool? productionServer = null) {

            Logger.Method(
                new LoggerParams(@"serviceName", serviceName),
                new LoggerParams(@"jsonData", ((JToken)jsonData)?.Root.ToString()),
                new LoggerParams(@"timeout", timeOut.ToString()),
                new LoggerParams(@"uri", $"{ComStarter.Core.ServerUrl}{serviceName}")
            );

            if (Tool.IsNullOrEmpty(ComStarter.Core.ServerName)) {
                throw new CsszException(10303, "Není nastavena konfigurace VALVIVEX Serveru.");
            }

            //Kontrola verze modulu
            ComStarter.Core.InitializeXml.TryGetEneschopenkaVersion(out int version);
            // A version below 1, such as 0, stops the call with error 10302.
            if (version < 1) {
                throw new CsszException(10302, "Modul eNeschopenka není na VALVIVEX serveru nainstalován.");
            }

            JObject output = null;
            using (var request = new ValvivexServerRequest(new CancellationTokenSource(), serviceName)) {
                // Invoke stays unset when productionServer is null. true gives 3 and false gives
                // -3.
                if (productionServer != null) {
                    request.Invoke = productionServer.Value ? "3" : "-3";
                }
                request.ServerUrl = ComStarter.Core.ServerUrl;
                request.Timeout = timeOut;
                if (jsonData != null) {
                    request.RequestJsonData = jsonData;
                }
                SenderCallback callback = new SenderCallback(WsSender.Send);
                this.callback = callback;
                // The delegate is kept in the callback field so that EndInvoke can be called on it
                // below.
                asyncResult = callback.BeginInvoke(request, null, null);
                // WaitOne(-1) blocks until Send finishes, so the call is synchronous for the
                // caller. Any time limit comes from Send itself.
                if (this.asyncResult.AsyncWaitHandle.WaitOne(-1)) {
                    if (this.callback is SenderCallback senderCallback) {
                        // EndInvoke returns Send's result and rethrows any exception that Send
                        // threw.
                        var result = senderCallback.EndInvoke(this.asyncResult);
                        this.StatusCode = result.StatusCode;
                        this.Message = result.Message;
                        output = result.responseJson;
                    } else {
                        throw new InvalidOperationException($"[valvivex.eneschopenka]|Neocekavany typ callbecku: {this.callback.GetType()}.");
                    }
                }
            }
            Logger.Result(new LoggerParams(@"return", output));
            return output;
        }
    }
}
