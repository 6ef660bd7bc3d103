/*
 * Mirrors ProductionValvivexContract with a different ID and invoke value. Host and port start at
 * local defaults and are replaced by each GetContract call, which also stores AisType and AisUrl
 * and returns this same instance. Url joins the current host, port and path into an HTTPS address.
 */
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Senders.Servers
{
    [ComVisibleAttribute(false)]
    internal class TestValvivexContract : ICsszServer, ICsszServerClient
    {
        public string AisType { get; private set; }

        public string AisUrl { get; private set; }

        public CsszServerType ID { get; } = CsszServerType.TESTOVACI_VIA_CGMSERVER;

        public string ServerName { get; private set; } = "127.0.0.1";

        public string ServerPort { get; private set; } = "12343";

        public string ServerPath { get; } = "eneschopenka/";

        public string X_VALVIVEX_INVOKE { get; } = "-3";

        public string Url
        {
            get
            {
                return "https://" + ServerName + ":" + ServerPort + "/" + ServerPath;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Casting ID to int lets callers pass a plain integer server id. No range check is made,
        /// so an unknown id simply returns false.
        /// </summary>
        public bool IsMine(int serverId)
        {
            return (int)ID == serverId;
        }

        public ICsszServer GetContract(string aisType, string aisUrl, string serverName, string serverPort)
        {
            AisType = aisType;
            AisUrl = aisUrl;
            ServerName = serverName;
            ServerPort = serverPort;

            return this;
        }
    }
}
