/*
 * Contract with ID -1 and a fixed endpoint: host, port and credentials are constants, and
 * ServerUrl builds the /di/ address from them.
 */
using System;

using valvivex.interaction.Interfaces;

namespace valvivex.interaction.Contracts
{
    /// <summary>
    /// Cíl - nové API
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class DevToApi2Contract : IServerContract, IContractClient
    {
        private string serverName { get; } = "10.184.39.29";
        private string serverPort { get; } = "12999";

        /// <summary>
        /// Negative ID, so IsMine is true only for server ID -1.
        /// </summary>
        public int ID { get; } = -1;
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        public string Uzivatel { get; } = "ais_client";
        public string Heslo { get; } = "PASSWORD_PLACEHOLDER";
        public string Invoke { get; }
        public bool UseValvivexServer { get; }
        private string token { get; set; } = null;
        public bool BypassCertificateValidation { get; } = true;

        public string Autorizace
        {
            get
            {
                // The result is "Basic " followed by the Base64 of the ISO-8859-1 bytes of
                // "Uzivatel:Heslo".
                return "Basic " + Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(Uzivatel + ":" + Heslo));
            }
        }

        public string ServerUrl
        {
            get
            {
                // The {0} is left for the caller's string.Format, e.g. "x" makes the address end
                // in "/di/x".
                return "https://" + serverName + ":" + serverPort + "/di/{0}";
            }
        }
        public bool IsArmy { get; }

        /// <summary>
        /// Copies the AIS type, URL and token onto this instance and returns it. The serverName and
        /// serverPort arguments leave the fixed endpoint unchanged.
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
    }
}
