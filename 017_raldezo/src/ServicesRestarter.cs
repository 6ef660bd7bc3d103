/*
 * Asks the server core to restart its services or its sub-services. Each request posts an empty
 * JSON object with the matching action to the warmup URL, through an invoker built by the given
 * factory. The reply is parsed as JSON and traced, and each method reports success as a boolean.
 */
using System.Diagnostics;
using System.Net;
using valvivex.lib.cgmserver;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace raldezo
{
    internal class ServicesRestarter
    {
        private ICgmserverInvoker cgmserverInvoker;
        private ICgmserverInvokerCore3 core;

        public ServicesRestarter(ICgmserverInvokerFactory valvivexServerInvokerFactory, ICgmserverInvokerCore3 core)
        {
            // The invoker is built once here and shared by both restart methods.
            this.cgmserverInvoker = valvivexServerInvokerFactory.CreateCgmserverInvoker(
                0, core);
            this.core = core;
        }

        public bool RestartServices(int hwnd)
        {
            var status = false;

            var data = new JObject();
            var action = "restartservices";
            var url = "/servercore/warmup/";
            try
            {
                // Only WebException is caught, so a reply that is not valid JSON throws out of
                // this method.
                Trace.WriteLine(
                    JObject.Parse(this.cgmserverInvoker.Invoke(hwnd, url, action, data.ToString())).ToString(
                        Formatting.Indented));
                // Reached only when the call returned and its reply parsed as JSON.
                status = true;
            }
            catch (WebException ex)
            {
                //RestartServices probiha zrestartovanim aktualnich sluzeb. To znamena, ze
                //timto volanim se spusti mechanismus v nem a servery se vsechny restartujou.
                //Z toho důvodu je uzavreni spojeni povazovano za uspesne odeslani pozadavku.
                status = ex.Status == WebExceptionStatus.ConnectionClosed;
                Trace.WriteLine(ex.ToString());
            }

            return status;
        }

        public bool RestartSubservices(int hwnd)
        {
            var status = false;

            var data = new JObject();
            var action = "restartsubservices";
            var url = "/servercore/warmup/";

            try
            {
                Trace.WriteLine(
                    JObject.Parse(this.cgmserverInvoker.Invoke(hwnd, url, action, data.ToString())).ToString(
                        Formatting.Indented));
                status = true;
            }
            catch (WebException ex)
            {
                // Here every WebException, including a closed connection, counts as a failure.
                Trace.WriteLine(ex.ToString());
            }

            return status;
        }

    }
}
