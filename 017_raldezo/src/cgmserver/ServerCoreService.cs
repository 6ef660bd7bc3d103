using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using valvivex.lib;
using valvivex.lib.service;
using valvivex.lib.cgmserver;
using raldezo.Helpers;

using CCL = raldezo.cgmserver.ClientRawCore;
using C = raldezo.ClientRaw;
using IC4 = valvivex.lib.cgmserver.ICgmserverInvokerCore4;
using System.Linq;
using valvivex.lib.Common;

namespace raldezo.cgmserver
{
    /// <summary>
    /// class ClientCoreService is interface with client device and is not included by ioc
    /// </summary>
    public class ServerCoreService
        : IServerCoreService
        , IGlobalApplicationConfigurationSet, IGlobalApplicationConfiguration
        , IC4, ICgmserverInvokerCore3, ICgmserverInvokerCore2, ICgmserverInvokerCore
        , ILoginInfo, ILoginInfoGlobal
        , ICgmserverInvokerExtendedCore1Set, ICgmserverInvokerExtendedCore1, ICgmserverInvokerExtendedCore2Set, ICgmserverInvokerExtendedCore2
        , ICgmserverInvokerExtendedCore3
        , ICgmserverInvokerExtendedCore4Set, ICgmserverInvokerExtendedCore5, ICgmserverInvokerExtendedCore6, ICgmserverInvokerExtendedCore7
        , IServerCoreServiceMember
    {
        protected static BooleanSwitch ssIntf = new BooleanSwitch(nameof(ServerCoreService).ToLowerInvariant(), $"Protokoluje rozhraní {typeof(ServerCoreService)}", "1");

        /// <summary>
        /// Ref to main object implemented by IoC
        /// </summary>
        private Client Client { get; set; }
        public string AisAuthUserId { get; set; }
        public Guid AisDbId { get; set; } = Guid.Empty;
        public int AisUserId { get; set; }

        /// <summary>
        /// Indentification of client
        /// </summary>
        public string ClientId { get; set; }
        public string ClientVer { get; set; }
        public string CompName { get; private set; }
        public string G2ExtendedInfo { get; set; }

        /// <summary>
        /// Name of Server (or AppName)
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// Port of Server
        /// </summary>
        public string ServerPort { get; set; }

        /// <summary>
        /// Method of HTTP request (defualt is POST)
        /// </summary>
        public string HttpMethod { get; set; } = "POST";

        /// <summary>
        /// Timeout of HTTP request (defualt is 30000 ms)
        /// </summary>
        public int Timeout { get; set; } = 30000;

        /// <summary>
        /// Dictionary of HTTP headers, empty by default
        /// </summary>
        public IDictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Content-Type of HTTP header, "*/*" by default
        /// </summary>
        public string ContentType { get; set; } = "*/*";

        /// <summary>
        /// Accept of HTTP header, "*/*" by default
        /// </summary>
        public string ResponseAccept { get; set; } = "*/*";

        /// <summary>
        /// Authorization of HTTP header, empty by default
        /// </summary>
        public string BaseAuthorization { get; set; }


        public string WebExceptionResponseBody { get; set; }

        /// <summary>
        /// Asynchronously cancellation token
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();

        /// <summary>
        /// URI path
        /// </summary>
        public string ServerPath { get; set; } = String.Empty;

        /// <summary>
        /// URI schema (defaukt https)
        /// </summary>
        public string ServerSchema { get; set; } = "https";

        /// <summary>
        /// URI Authority https://host:port
        /// </summary>
        public string AbsoluteUri
        {
            get
            {
                if (ServerName.Contains(@"://"))
                {
                    var uri = new Uri(ServerName);
                    return (ServerSchema + "://" + uri.Host + ":" + ServerPort + "/" + ServerPath.TrimStart('/')).TrimEnd('/');
                }
                else
                    return (ServerSchema + "://" + ServerName + ":" + ServerPort + "/" + ServerPath.TrimStart('/')).TrimEnd('/');
            }
        }
        /// <summary>
        /// Http client certificate - mutual authentication
        /// </summary>
        public X509Certificate2 SslCertificate { get; set; }

        public X509Certificate2 SignCertificate { get; set; }

        /// <summary>
        /// AIS type (GALNOBEX, ExpressVALVIVEX, golem, etc.)
        /// </summary>
        public string AisType { get; set; }

        /// <summary>
        /// URL to the AIS
        /// </summary>
        public string AisUrl { get; set; }

        /// <summary>
        /// Access to core activity
        /// </summary>
        private CCL core { get; set; } = new CCL();

        /// <summary>
        /// Configurator object et.c.
        /// </summary>
        private ValvivexContainer ValvivexContainer { get; set; } = new ValvivexContainer();

        /// <summary>
        /// Constructor class<see cref="ServerCoreService"/>
        /// </summary>
        public ServerCoreService()
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+ServerCore" + $"|{DateTime.Now:o}|");
            try
            {
                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ServerCore.Creating singleton this.Client" + $"|{DateTime.Now:o}");

                    this.Client = ValvivexContainer.Resolve<IClientDirect>("singleton") as Client;
                }
                catch (Exception ex)
                {
                    ValvivexContainer.LogException(ex, "Nepodařilo se resolvovat raldezo.IClientDirect v ServerCore");
                    Client = null;
                }
                if (Client == null)
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|ServerCore.Creating Client.Client" + $"|{DateTime.Now:o}");
                    this.Client = new Client(ValvivexContainer);
                }
                if (Client != null)
                {
                    // to get AIS parameters from the client
                    this.AisAuthUserId = this.core.AisAuthUserId;
                    this.AisDbId = this.core.AisDbId;
                    if (Guid.TryParse(this.Client.AisDbId, out Guid aisDbid))
                    {
                        this.AisDbId = aisDbid;
                    }
                    this.CompName = this.core.CompName.RemoveDiacritics();
                    this.ClientId = this.core.ClientId;
                    this.G2ExtendedInfo = this.core.G2ExtendedInfo;
                    this.ServerName = this.Client.ServerName ?? this.core.ServerName;
                    this.ServerPort = this.Client.ServerPort ?? this.core.ServerPort;
                    this.AisType = this.Client.AisType ?? this.core.AisType;
                    this.AisUrl = this.Client.AisUrl ?? this.core.AisUrl;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"[{ssIntf.DisplayName}]|*ServerCore|" + $"{DateTime.Now:o}|{ex}");
                return;
            }
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-ServerCore|" + $"{DateTime.Now:o}|");
        }

        /// <summary>
        /// Function for invokation of member of this to member of other interface
        /// </summary>
        /// <param name="starter"></param>
        public void InvokeMember(object starter)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|Setting ServerCoreService" + $"|{DateTime.Now:o}");
            starter.GetType().InvokeMember(nameof(IValvivexStart.SetServerCoreService), BindingFlags.InvokeMethod, null, starter, new[] { this });
        }
    }
}
