/*
 * Contract with ID -3 for a local server. Its endpoint starts on the loopback host and a fixed
 * port, but GetContract replaces host and port with the caller's values. ServerUrl therefore
 * follows the most recent GetContract call.
 */
using valvivex.interaction.Interfaces;
using System;

namespace valvivex.interaction.Contracts
{
    /// <summary>
    /// DIS/DIP v novem serveru API/2
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class DevToApi2ValvivexServerContract : IServerContract, IContractClient
    {
        private string serverName { get; set; } = "127.0.0.1";
        private string serverPort { get; set; } = "12343";

        public int ID { get; } = -3;
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        /// <summary>
        /// Invoke is fixed to "-1" and UseValvivexServer to true for this contract.
        /// </summary>
        public string Invoke { get; } = "-1";
        public string Uzivatel { get; } = "ais_client";
        public string Heslo { get; } = "PASSWORD_PLACEHOLDER";
        public bool UseValvivexServer { get; } = true;
        private string token { get; set; } = null;
        public bool BypassCertificateValidation { get; } = true;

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

        public bool IsArmy { get; }

        public IServerContract GetContract(string aisType, string aisUrl, string serverName, string serverPort, string token)
        {
            AisType = aisType;
            AisUrl = aisUrl;
            // The host and port are stored exactly as given, including null or empty values, and
            // they go straight into ServerUrl.
            this.serverName = serverName;
            this.serverPort = serverPort;
            this.token = token;
            return this;
        }

        public bool IsMine(int serverID)
        {
            return serverID == ID;
        }
    }
}
