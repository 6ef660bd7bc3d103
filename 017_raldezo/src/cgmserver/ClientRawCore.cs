using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using valvivex.lib;
using valvivex.lib.cgmserver;
using valvivex.lib.service;
using valvivex.lib.Token;
using VALVIVEX.Tools.cgmserver;

namespace raldezo.cgmserver
{
    /// <summary>
    /// Main class of complete functionality of libary,
    /// it can by directly inited, or set by unspecified way by caller.
    /// static and internal functionality is in raldezo.Client
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed. Suppression is OK here.")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1507:CodeMustNotContainMultipleBlankLinesInARow", Justification = "Reviewed. Suppression is OK here.")]
    public class ClientRawCore : ILoginInfoGlobal, IGlobalApplicationConfiguration
    {
        private readonly string clientId = Guid.NewGuid().ToString("N");

        private string authUserId = string.Empty;

        private string g2ExtendedInfo = "";

        private string aisUrl;

        private int userId = LoginInfoConstants.USERNOTLOGGED;

        private ClientCache cache;

        private IValvivexContainer container;
        private raldezo.Alcatraz.SecretManagerAdaptor secretManagerAdaptor;
        private string serverName, serverPort;

        /// <summary>
        /// Gets indicate, that Valvivex server is licensed item, it is inicialized by Client class operator
        /// </summary>
        public bool IsLicensed { get; set; }

        private string aisType { get; set; } = null;

        /// <summary>
        /// Creates default instance of client
        /// </summary>
        public ClientRawCore()
            : this(null)
        { }

        /// <summary>
        /// Creates instance of ClientRaw with specific configuration solved by IoC
        /// </summary>
        /// <param name="container">Instance of container</param>
        public ClientRawCore(IValvivexContainer container)
        {
            if (container != null)
            {
                this.container = container;
            }
            else
            {
                this.container = new ValvivexContainer();
            }
            this.cache = new ClientCache();
            this.secretManagerAdaptor = new raldezo.Alcatraz.SecretManagerAdaptor();
        }

        /// <summary>
        /// Returns user id or 0 if is not logged
        /// </summary>
        public string AisAuthUserId => this.authUserId;

        /// <summary>
        /// Returns database id by last calling AisGetInfoByUrl Method
        /// </summary>
        public Guid AisDbId
        {
            get
            {
                Guid dbId = Guid.Empty;
                AisGetInfoByUrlCacheEntry lastManifestResult = this.LastManifestResult;
                if (lastManifestResult != null)
                {
                    if (!Guid.Empty.Equals(lastManifestResult.AisDbId))
                    {
                        dbId = lastManifestResult.AisDbId;
                    }
                }

                return dbId;
            }
        }

        /// <summary>
        /// Gets type of AIS server (GALNOBEX, ExpressVALVIVEX, RestVALVIVEX, ...)
        /// </summary>
        public string AisType => this.aisType;

        /// <summary>
        /// Gets or Sets url address of AIS server
        /// </summary>
        public string AisUrl
        {
            get
            {
                string retVal = this.aisUrl;
                if ("GALNOBEX".Equals(this.aisType) && !string.IsNullOrWhiteSpace(this.aisUrl))
                {
                    try
                    {
                        var ru = new Uri(this.aisUrl);
                    }
                    catch (UriFormatException)
                    {
                        retVal = "firebird://" + this.aisUrl;
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Gets valid logged userId (or -1 if not logged)
        /// </summary>
        public int AisUserId => this.userId;

        public bool AlcatrazInitialized => this.secretManagerAdaptor.AlcatrazInitialized;
        public string ClientId => this.clientId;
        public string CompName => Environment.MachineName;

        /// <summary>
        /// Gets extended info for G2 server
        /// </summary>
        public string G2ExtendedInfo => this.g2ExtendedInfo;

        /// <summary>
        /// Server name (url, mask GUID or server name etc.)
        /// </summary>
        public string ServerName
        {
            get => this.serverName;
            set => this.serverName = value;
        }

        /// <summary>
        /// Server port of API
        /// </summary>
        public string ServerPort
        {
            get => this.serverPort;
            set => this.serverPort = value;
        }

        /// <summary>
        /// Gets info about last AisGetInfoByUrl result
        /// </summary>
        private AisGetInfoByUrlCacheEntry LastManifestResult
        {
            get
            {
                if (!this.cache.TryGetManifest(new ClientCache.AisGetInfoByUrlCacheEntryKey(this.AisType, this.AisUrl, this.ServerName, this.ServerPort), out AisGetInfoByUrlCacheEntry entry))
                {
                    entry = null;
                }

                return entry;
            }
        }

        public void AlcatrazGenerate(string password, out string publicKey, out string encrypterPrivateKey)
        {
            this.secretManagerAdaptor.AlcatrazGenerate(password, out publicKey, out encrypterPrivateKey);
        }

        public void AlcatrazLogin(string password, string publicKey, string encryptedPrivateKey)
        {
            this.secretManagerAdaptor.AlcatrazLogin(password, publicKey, encryptedPrivateKey);
        }

        public raldezo.Alcatraz.AlcatrazService CreateAlcatrazService(int hwnd, Version assemblyVersion)
        {
            Alcatraz.AlcatrazService alcatrazService = new Alcatraz.AlcatrazService(this.CreateRepository(hwnd, assemblyVersion), this.secretManagerAdaptor.SecretManager);
            Trace.WriteLine($"alcatrazService|{alcatrazService}");
            return alcatrazService;
        }

        /// <summary>
        /// Create a Repository
        /// </summary>
        /// <param name="hwnd">Handle of the owner window</param>
        /// <param name="assemblyVersion">Version of the calling assembly</param>
        /// <returns>Create a reference for CgmserverAlcatrasPasswordRepository</returns>
        public CgmserverAlcatrasPasswordRepository CreateRepository(int hwnd, Version assemblyVersion)
        {
            ICgmserverInvokerFactory cgmserverInvokerFactory = this.container.Resolve<ICgmserverInvokerFactory>();
            Trace.WriteLine($"cgmserverInvokerFactory|{cgmserverInvokerFactory}");
            Alcatraz.cgmserver.CgmserverInvokerCoreWrapper cgmserverInvokerCoreWrapper = new Alcatraz.cgmserver.CgmserverInvokerCoreWrapper(this, this, assemblyVersion, this.AisType, this.AisUrl);
            ICgmserverInvoker cgmserverInvoker = cgmserverInvokerFactory.CreateCgmserverInvoker(hwnd, cgmserverInvokerCoreWrapper);
            return new CgmserverAlcatrasPasswordRepository(hwnd, cgmserverInvoker);
        }

        public void InitAis(string aisType, string aisUrl)
        {
            this.aisType = aisType;
            this.aisUrl = aisUrl;
        }

        public void Login(string userId)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+Login|{DateTime.Now:o}|{userId}");

            int newUserId;
            if (string.IsNullOrWhiteSpace(userId))
            {
                newUserId = LoginInfoConstants.USERNOTLOGGED;
                this.authUserId = string.Empty;
            }
            else
            {
                string authId = userId;
                string userName = string.Empty;

                if (userId.Contains("|"))
                {
                    string[] uu = userId.Split(new char[] { '|' }, 2);
                    authId = uu[0];
                    userName = uu[1];
                }

                if (!int.TryParse(authId, out newUserId))
                {
                    throw new ArgumentException("Očekáváno číslo uživatele.", nameof(userId));
                }

                this.authUserId = userName;
            }

            this.userId = newUserId;

            if (string.IsNullOrWhiteSpace(this.authUserId))
            {
                this.authUserId = (userId ?? string.Empty).ToString();
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-Login|{DateTime.Now:o}|{userId}");
        }

        public string Serial { get; internal set; }
        public string Licence { get; internal set; }
        public string LsmClid { get; internal set; }
        public string SapId { get; internal set; }

        public void RemoveAllModulesHotfixResult()
        {
            this.cache.RemoveAllModulesHotfixResult();
        }

        public void SetAisInitModuleResult(Guid dbId, string ModuleName, int ModuleVersion, XmlElement result)
        {
            this.cache.SetAisInitModuleResult(dbId, ModuleName, ModuleVersion, result);
        }

        public void SetAllModulesHotfixResult(CachedHotfixResult hotfixResult)
        {
            this.cache.SetAllModulesHotfixResult(hotfixResult);
        }

        public void SetHotfixResult(string hotfixName, CachedHotfixResult hotfixResult)
        {
            this.cache.SetHotfixResult(hotfixName, hotfixResult);
        }

        public void SetManifest(IClientCacheParent client, AisGetInfoByUrlCacheEntry entry)
        {
            this.cache.SetManifest(client, entry);
        }

        public bool TryGetAisInitModuleResult(Guid dbId, string ModuleName, int ModuleVersion, out XmlElement resultDocument)
             => this.cache.TryGetAisInitModuleResult(dbId, ModuleName, ModuleVersion, out resultDocument);

        public bool TryGetAllModulesHotfixResult(out CachedHotfixResult hotfixresult)
            => this.cache.TryGetAllModulesHotfixResult(out hotfixresult);

        public bool TryGetHotfixResult(string hotfixName, out CachedHotfixResult hotfixResult)
            => this.cache.TryGetHotfixResult(hotfixName, out hotfixResult);

        public bool TryGetManifest(IClientCacheParent client, out AisGetInfoByUrlCacheEntry entry)
            => this.cache.TryGetManifest(client, out entry);

        /// <summary>
        /// Creates new controller instance
        /// </summary>
        /// <param name="clientRaw">created instance of calling ClientRaw</param>
        /// <returns>New instance of ITokenService</returns>
        internal ITokenService CreateTokenService(ClientRaw clientRaw)
        {
            return new Tokeny.TokenService(clientRaw);
        }
        /// <summary>
        /// Method creates instance of the CustomerData implementator
        /// </summary>
        /// <param name="clientRaw">created instance of calling ClientRaw</param>
        /// <returns>new object of CustomerData</returns>
        internal valvivex.lib.CustomerData.ICustomerDataService CreateCustomerService(ClientRaw clientRaw)
        {
            return new CustomerData.CustomerDataService(clientRaw);
        }


        /// <summary>
        /// enables to write trace of method calls of interface:
        /// 1 - show, 0 - hide, typical setup is in 'appSettings' of 'configuration' :
        /// <add key = "clientrawcore" value="1" />
        /// type if false. it is transferred from caller device
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(nameof(ClientRawCore).ToLowerInvariant(), $"Protokoluje rozhraní {typeof(ClientRawCore)}", "1");

        /// <summary>
        /// Constants for info about logginng
        /// </summary>
        public static class LoginInfoConstants
        {
            /// <summary>
            /// logged user in context of login session
            /// </summary>
            public const int USERNOTLOGGED = -1;
        }
    }
}
