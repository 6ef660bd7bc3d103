/*
 * Returns the system default web proxy when the "proxy" app setting is present, non-blank and not
 * exactly "0"; otherwise returns null.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    class Proxy
    {
        public static IWebProxy IsProxy()
        {
            var proxy = System.Configuration.ConfigurationManager.AppSettings["proxy"];
            // A value such as " 0" is neither blank nor equal to "0", so it still selects the
            // proxy.
            if (!string.IsNullOrWhiteSpace(proxy) && !"0".Equals(proxy))
                return WebRequest.DefaultWebProxy;
            else
                return null;

        }
    }
}
