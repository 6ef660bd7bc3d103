/*
 * Server contract whose host, port and invoke id come from server configuration rather than
 * constants. The public constructor reads ServerConfiguration.Default, which lets the registry
 * create it by reflection. GetContract then overwrites the AIS values and token on this same
 * instance and returns it, so every caller holding the contract sees that state.
 */
using System;

using valvivex.interaction.logger;
using valvivex.interaction.Interfaces;

namespace valvivex.interaction.Contracts
{
    [System.Runtime.InteropServices.ComVisible(false)]
    class CustomContract : IServerContract, IContractClient
    {

        private IServerConfiguration configuration { get; }

        private string serverName { get; }
        private string serverPort { get; }
        /// <summary>
        /// Never assigned, so it keeps the default 0 and IsMine matches only server ID 0.
        /// </summary>
        public int ID { get; }
        public string AisType { get; set; } = ComStarter.Core.AisType;
        public string AisUrl { get; set; } = ComStarter.Core.AisUrl;
        public string Uzivatel { get; } = "ais_client";
        public string Heslo { get; set; } = "PASSWORD_PLACEHOLDER";
        public string Invoke { get; }
        public bool UseValvivexServer { get; }
        private string token { get; set; } = null;
        public bool BypassCertificateValidation { get; set; } = true;

        public string Autorizace
        {
            get
            {
                // The Basic header value joins Uzivatel and Heslo with a colon, takes the
                // ISO-8859-1 bytes of that text and Base64-encodes them.
                return "Basic " + Convert.ToBase64String(System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(Uzivatel + ":" + Heslo));
            }
        }

        public string ServerUrl
        {
            get
            {
                return "https://" + serverName + ":" + serverPort + "/di/{0}";
            }
        }

        public bool IsArmy { get; }

        public CustomContract() : this(ServerConfiguration.Default) { }

        internal CustomContract(IServerConfiguration configuration)
        {
            this.configuration = configuration;
            serverName = configuration.GetString("LioServer");
            serverPort = configuration.GetString("LioPort");
            Invoke = configuration.GetString("LioInvokeId");

            // A missing key counts as "1", so the flag is true unless LioCertificateValidation
            // holds some other value, such as "0".
            BypassCertificateValidation = configuration.GetString("LioCertificateValidation", "1") == "1";
        }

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
