using System;
using System.Collections.Generic;
using valvivex.lib;
using valvivex.lib.cgmserver;

namespace raldezo
{
    /// <summary>
    /// Údaje pro volání aplikačního serveru (ICgmserverInvokerCore3) převzaté z klienta: přihlášení z jádra klienta,
    /// server z konfigurace klienta; JSON požadavky a odpovědi.
    /// </summary>
    internal class Core : ICgmserverInvokerCore3
    {
        protected readonly Client client;

        public Core(Client client)
        {
            this.client = client;
        }

        public string AisAuthUserId => client.clientRaw.Core.AisAuthUserId;

        public Guid AisDbId => client.clientRaw.Core.AisDbId;

        public int AisUserId => client.clientRaw.Core.AisUserId;

        public string ClientId => client.clientRaw.Core.ClientId;

        public string ClientVer => "";

        public string CompName => Tools.WithoutDiacritics(client.clientRaw.Core.CompName);

        public string G2ExtendedInfo => client.clientRaw.Core.G2ExtendedInfo;

        public string ServerName => client.ServerName;

        public string ServerPort => client.ServerPort;

        public string AisType => client.AisType;

        public string AisUrl => client.AisUrl;

        public string ContentType => "application/json; charset=utf-8";

        public string ResponseAccept => "application/json";

        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }
}
