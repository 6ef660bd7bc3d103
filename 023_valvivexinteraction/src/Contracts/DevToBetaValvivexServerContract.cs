using System;

using valvivex.interaction.Interfaces;

namespace valvivex.interaction.Contracts
{
    /// <summary>
    /// Betka
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class DevToBetaValvivexServerContract : IServerContract, IContractClient
    {
        #region first contracts
        private string serverName { get; set; } = ComStarter.Core.ServerName;
        private string serverPort { get; set; } = ComStarter.Core.ServerPort;
        #endregion

        public int ID => -4;
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        public string Invoke => "-3";
        public bool UseValvivexServer { get; } = true;
        public string Uzivatel { get; } = "ais_client";
        public string Heslo { get; } = "PASSWORD_PLACEHOLDER";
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
            this.token = token;
            return this;
        }

        public bool IsMine(int serverID)
        {
            return serverID == ID;
        }
    }
}
