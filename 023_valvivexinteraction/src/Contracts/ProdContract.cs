/*
 * Acts as a server contract and as its own contract client. It claims server ID 1 and, when asked
 * for a contract, copies the AIS type, URL and token onto itself and returns itself. Its HTTPS URL
 * uses a fixed host and port, and its Authorization value is either a Bearer token or Basic
 * credentials.
 */
using System;
using System.Text;
using valvivex.interaction.Helpers;
using valvivex.interaction.Interfaces;

namespace valvivex.interaction.Contracts
{
    class ProdContract : IServerContract, IContractClient
    {
        private IEnvironmentDetector environmentDetector { get; }
        private string serverName { get;  } = "ais-gateway.example";
        private string serverPort { get; } = "443";

        public int ID { get; } = 1;
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        string token { get; set; } = null;

        public ProdContract() : this(EnvironmentDetector.Default)
        {
        }

        internal ProdContract(IEnvironmentDetector environmentDetector)
        {
            this.environmentDetector = environmentDetector;
        }
        /// <summary>
        /// The serverName and serverPort arguments are ignored and the fixed ones stay. Because
        /// this same instance is returned, a later call overwrites values that earlier callers
        /// already hold.
        /// </summary>
        public IServerContract GetContract(string aisType, string aisUrl, string serverName, string serverPort, string token)
        {
            AisType = aisType;
            AisUrl = aisUrl;
            this.token = token;
            return this;
        }

        public bool IsMine(int serverID)
        {
            return serverID == ID;
        }

        public string Invoke { get; }

        public bool UseValvivexServer { get; }

        public string Uzivatel { get; } = "ais_client";

        public string Heslo { get; set; } = "PASSWORD_PLACEHOLDER";

        public string Autorizace
        {
            get
            {
                // Bearer is chosen when Tool.IsNotNullOrEmpty accepts the token. Otherwise the
                // user and password are joined by a colon, taken as ISO-8859-1 bytes and
                // Base64-encoded; for example, "a" and "b" give "Basic YTpi".
                return Tool.IsNotNullOrEmpty(token)
                    ? "Bearer " + token
                    : "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(Uzivatel + ":" + Heslo));
            }
        }

        public string ServerUrl
        {
            get
            {
                // The result keeps a literal {0} placeholder that string.Format can fill.
                return "https://" + serverName + ":" + serverPort + "/di/{0}";
            }
        }

        /// <summary>
        /// The detector is asked on every read, so the value is not cached.
        /// </summary>
        public bool IsArmy => environmentDetector.IsArmy();
		public bool BypassCertificateValidation { get; }
	}
}
