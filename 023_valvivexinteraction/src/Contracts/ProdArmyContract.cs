/*
 * Production contract for army installations, with ID 2, a fixed host, Invoke "1" and IsArmy true.
 * It is the only contract in these files whose certificate bypass is fixed to false. It claims any
 * server ID once the environment detector reports an army installation.
 */
using System;

using valvivex.interaction.Helpers;
using valvivex.interaction.Interfaces;

namespace valvivex.interaction.Contracts
{
    /// <summary>
    /// Produkce pro Armadu
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class ProdArmyContract : IServerContract, IContractClient
    {
        private string serverName { get; } = "di-army.example";
        private string serverPort { get; } = "12343";

        public int ID { get; } = 2;
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        public string Uzivatel { get; } = "ais_client";
        public string Heslo { get; } = "PASSWORD_PLACEHOLDER";
        public string Invoke { get; } = "1";
        public bool UseValvivexServer { get; } = true;
        public bool IsArmy { get; } = true;
        private string token { get; set; } = null;
        private IEnvironmentDetector environmentDetector { get; }
        public bool BypassCertificateValidation { get; } = false;

        public string Autorizace
        {
            get
            {
                return "Basic " + Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(Uzivatel + ":" + Heslo));
            }
        }

        public string ServerUrl
        {
            get
            {
                return "https://" + serverName + ":" + serverPort + "/sukl/di/{0}";
            }
        }

        /// <summary>
        /// ContractRegistry needs this public parameterless constructor. It wires in the shared
        /// EnvironmentDetector, while the internal constructor accepts any other detector.
        /// </summary>
        public ProdArmyContract() : this(EnvironmentDetector.Default) { }
        internal ProdArmyContract(IEnvironmentDetector environmentDetector)
        {
            this.environmentDetector = environmentDetector;
        }

        public IServerContract GetContract(string aisType, string aisUrl, string serverName, string serverPort, string token)
        {
            AisType = aisType;
            AisUrl = aisUrl;
            this.token = token;
            return this;
        }

        /// <summary>
        /// ID 2 matches at once. For any other ID each call runs the detector, which queries
        /// Windows Installer, so IsMine(3) is true on an army install.
        /// </summary>
        public bool IsMine(int serverID)
        {
            return serverID == ID || environmentDetector.IsArmy();
        }
    }
}
