/*
 * Decides from the "proxy" app setting whether HTTP traffic goes through the system default proxy,
 * and records the decision under X-VALVIVEX-ISPROXY on the request headers or the handler
 * properties.
 */
using System;
using System.Net;
using System.Configuration;
using System.Net.Http;
using System.Runtime.InteropServices;

namespace valvivex.HttpServiceHelpers
{
    [ComVisible(false)]
    internal class Proxy
    {

        public static IWebProxy IsProxy(WebRequest webRequest)
        {
            string webProxy = ConfigurationManager.AppSettings["proxy"];
            // A missing, blank or "0" setting means no proxy; any other value, such as "1" or
            // "yes", enables it.
            if (string.IsNullOrWhiteSpace(webProxy) || webProxy.Equals("0"))
            {
                // bool.ToString gives "False" or "True"; a null request skips the header but the
                // decision is still returned.
                webRequest?.Headers.Add("X-VALVIVEX-ISPROXY", false.ToString());
                return null;
            }
            webRequest?.Headers.Add("X-VALVIVEX-ISPROXY", true.ToString());
            // The setting's value only switches the proxy on; the proxy used is always
            // WebRequest.DefaultWebProxy.
            return WebRequest.DefaultWebProxy;
        }

        public static IWebProxy IsProxy(HttpClientHandler webHandler)
        {
            string webProxy = ConfigurationManager.AppSettings["proxy"];
            if (string.IsNullOrWhiteSpace(webProxy) || webProxy.Equals("0"))
            {
                if (webHandler != null)
                    webHandler.Properties["X-VALVIVEX-ISPROXY"] = false.ToString();
                return null;
            }
            if (webHandler != null)
                webHandler.Properties["X-VALVIVEX-ISPROXY"] = true.ToString();
            return WebRequest.DefaultWebProxy;
        }

    }

}
