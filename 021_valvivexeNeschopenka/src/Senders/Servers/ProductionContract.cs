/*
 * Supplies one fixed server endpoint. Url joins the constant host, port and path into an HTTPS
 * address, and IsMine compares a numeric server id with the ID enum value. GetContract stores
 * AisType and AisUrl on this same instance and returns it.
 */
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.Senders.Servers
{
    [ComVisibleAttribute(false)]
    internal class ProductionContract : ICsszServer, ICsszServerClient
    {
        public string AisType { get; private set; }

        public string AisUrl { get; private set; }

        public CsszServerType ID { get; } = CsszServerType.OSTRE_ULOZISTE;

        public string ServerName { get; } = "ws.cssz.cz";

        public string ServerPort { get; } = "443";

        public string ServerPath { get; } = "B2B/";

        public string X_VALVIVEX_INVOKE { get; } = "1";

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

        public bool IsMine(int serverId)
        {
            return (int)ID == serverId;
        }

        /// <summary>
        /// serverName and serverPort are ignored, so the endpoint never changes. Each call
        /// overwrites the previous AisType and AisUrl on the shared instance.
        /// </summary>
        public ICsszServer GetContract(string aisType, string aisUrl, string serverName, string serverPort)
        {
            AisType = aisType;
            AisUrl = aisUrl;

            return this;
        }
    }
}
