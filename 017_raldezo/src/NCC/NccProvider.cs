/*
 * Maps a server id to a base server address and a customer-data path for NccCustomerData.Invoke.
 * Ids other than "1" and "-1" use the server URL held by the core.
 */
using System;
using System.Runtime.InteropServices;

namespace raldezo.NCC
{
    [ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    internal class NccProvider : IDisposable
    {
        private NccCore Core { get; set; }

        public NccProvider(NccCore core)
        {
            Core = core;
        }

        public string GetServer(string serverId)
        {

                // Ids "1" and "-1" have fixed hosts. The comparison is exact, so " 1" falls
                // through to the core's URL.
                if (serverId.Equals("1"))
                {
                    return "https://ncc-server.example";
                }
                if (serverId.Equals("-1"))
                {
                    return "https://test-server.example:8443";
                }

            return Core.ValvivexServerUrl;
        }

        public string GetUrl(string serverId)
        {
            if (serverId.Equals("1"))
            {
                return "/customer-data";
            }
            if (serverId.Equals("-1"))
            {
                return "/nevil-communication-center/customer-data";
            }
            // Any other id, including the default "3", gets this relative path without a leading
            // slash.
            return "ncc/customer-data";
        }

        public void Dispose()
        {
            Core = null;
        }

    }
}
