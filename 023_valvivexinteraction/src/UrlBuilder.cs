using System;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    /// <summary>
    /// Skládá adresu API s parametry dotazu.
    /// </summary>
    [ComVisible(false)]
    public static class UrlBuilder
    {
        /// <summary>
        /// Připojí k adrese parametr name=value (hodnota escapovaná), první s "?", další s "&amp;".
        /// </summary>
        public static void AddParam(ref string url, string name, string value)
        {
            url = (url ?? string.Empty) + ((url ?? string.Empty).Contains("?") ? "&" : "?")
                + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }
    }
}
