/*
 * Holds one module session's state and hands it out through several interfaces: the server address
 * and AIS details read from the initialization document, the logged-in user identity,
 * configuration switches and a cached WAR version. Initialize must run first, because most derived
 * properties return defaults while InitializeXml is null. Logging the full WAR version in
 * Initialize starts a lazy fetch through WsServices, and both version fields are then cached.
 * Login parses the user string into a numeric id and an authentication id. Dispose sets a flag and
 * releases the user and the document references.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Xml;
using valvivex.eNeschopenka.Helpers;
using valvivex.eNeschopenka.logger;
using valvivex.lib;
using valvivex.lib.Certificates;
using valvivex.lib.cgmserver;
using valvivex.lib.service;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Třída jádra modulu.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ModulCore : ICertificateRepositoryFactoryCore, ICgmserverInvokerCore, ILoginInfo, ILoginInfoGlobal, IGlobalApplicationConfiguration, IServerIDInitializeDoc, IDisposable
    {
        #region internal implementation

        /// <summary>
        /// Set by Login to the text after the first "|" or, when that is empty, to the decimal user
        /// number.
        /// </summary>
        string _authUserId = string.Empty;
        /// <summary>
        /// Matches LoginInfoConstants.USERNOTLOGGED until Login succeeds.
        /// </summary>
        int _userId = -1;
        private string _clientVer;
        /// <summary>
        /// Uchovává číslo verze WARu, aby se do stále stejné aplikace neptalo
        /// na její verzi pokaždé znovu
        /// </summary>
        private int _WarVersion;
        /// <summary>
        /// Filled together with _WarVersion; while it is empty, CurrentWarVersionFull tries the
        /// fetch again.
        /// </summary>
        private string _WarVersionFull;

        #endregion

        #region public implementation

        /// <summary>
        /// Placeholder {0} takes the server name and {1} the port; ServerUrl uses it, while GetUrl
        /// uses ComStarter.Core.BaseUri instead.
        /// </summary>
        public string BaseUri { get; } = "https://{0}:{1}/eneschopenka/";
        public IntPtr DlgOwner { get; set; } = IntPtr.Zero;
        public User User { get; set; }
        public InitializeDocW InitializeXml { get; set; }
        public string AisAuthUserId => _authUserId;
        public int AisUserId => _userId;
        public XmlElement InitializeDoc { get; set; }
        public string ClientVer => _clientVer;
        /// <summary>
        /// A new value per instance, as 32 hex digits with no dashes.
        /// </summary>
        public string ClientId { get; } = Guid.NewGuid().ToString("N");
        public string AisType => InitializeXml?.AisType ?? string.Empty;
        public string AisUrl => InitializeXml?.AisUrl ?? string.Empty;
        public Guid AisDbId => null == InitializeXml ? default(Guid) : InitializeXml.AisDbid;
        public string CompName => Environment.MachineName;
        public string G2ExtendedInfo => string.Empty;
        public string ServerName => InitializeXml?.ServerName;
        public string ServerPort => InitializeXml?.ServerPort;
        /// <summary>
        /// Port "8080" gets plain http with a fixed path; any other port, null included, goes
        /// through the https BaseUri template.
        /// </summary>
        public string ServerUrl => ServerPort == "8080" ? string.Format("http://{0}:{1}/eneschopenka/", ServerName, ServerPort) : String.Format(BaseUri, ServerName, ServerPort);

        public bool AllowInitServicePointManager
        {     
            get
            {
                // On OS major version 5 or lower the result is false whatever the configuration
                // says.
                if (Environment.OSVersion.Version.Major > 5)
                {
                    // V základu powolujeme AllowInitServicePointManager.
                    // Existuje důvod kdy droptop chceme aby tomu bylo jinak tudíž definuje
                    // tak musíme brány připravit na tuto možnost.

                    string setting = ConfigurationManager.AppSettings["AllowInitServicePointManager"];
                    // Only "0" or a case-insensitive "false" turns it off, so a missing key yields
                    // true.
                    if ("0".Equals            (setting                                         ) ||
                        "false".Equals        (setting, StringComparison.OrdinalIgnoreCase     ))
                        return false;

                    return true;
                }
                return false;
            }
        }
        public bool BIS { get; set; }
        public bool IsNeschopenkaEnabled => InitializeXml?.TryGetEneschopenkaEnable(true) ?? false;
        public int DbVersion
        {
            get
            {
                var ws_version = 0;
                // Stays 0 without a document; otherwise the result is whatever the Try method
                // writes to its out argument.
                InitializeXml?.TryGetEneschopenkaVersion(out ws_version);
                return ws_version;
            }
        }
        public bool CsszOffline { get; set; }
        public bool CsszUserCancel { get; set; }
        public bool ValvivexOffline { get; set; }
        public bool QueueRunning { get; set; }
        public string ThisVersion => Assembly.GetExecutingAssembly().GetName().Version.ToString();
        public DateTime QueueLastLoop { get; set; }
        public int ValvivexSrvTimeout { get; set; } = 120000;

        /// <summary>
        /// Vrátí aktuální dotažená verze eNeschopenky ve WARu
        /// </summary>
        public int CurrentWarVersion
        {
            get
            {
                // Without a document the cached value is returned and nothing is fetched.
                if (null == InitializeXml)
                    return _WarVersion;

                // Fetches only while nothing is cached, the enablement check passes and the AIS
                // type is none of the three listed; a fetch that returns 0 is repeated on the next
                // read.
                if (_WarVersion == 0 && InitializeXml.TryGetEneschopenkaEnable(false) &&
                    AisType != "AMICUS" && AisType != "DENTIST" && AisType != "CLINICOM")
                {
                    using (var ws = new WsServices(1500))
                    {
                        string fullVersion;
                        // GetUrl supplies the address, and the full version string is stored
                        // through the setter of CurrentWarVersionFull.
                        _WarVersion = ws.WarVersion(GetUrl(), out fullVersion);
                        CurrentWarVersionFull = fullVersion;
                    }
                }
                return _WarVersion;
            }
            set => _WarVersion = value;
        }

        public bool Disposing { get; private set; }

        public string CurrentWarVersionFull
        {
            get
            {
                if (Tool.IsNullOrEmpty(_WarVersionFull))
                    CurrentWarVersion=CurrentWarVersion;
                return _WarVersionFull;
            }
            internal set => _WarVersionFull = value;
        }

        public bool AutoShowExceptions { get; set; } = true;

        /// <summary>
        /// Inicializace jádra neschopenky
        /// </summary>
        /// <param name="clientVer">Verze modulu</param>
        public ModulCore(string clientVer)
        {
            // A null version falls back to the executing assembly's version.
            _clientVer = clientVer ?? GetVersion();
        }

        /// <summary>
        /// Uvolňuje prostředí, paměť...
        /// </summary>
        public void Dispose()
        {
            if (Disposing) return; //prevent recursive calls

            // Set before User is disposed, so any call back into Dispose during that step returns
            // at once.
            Disposing = true;

            User?.Dispose();
            InitializeDoc = null;
            InitializeXml = null;
        }

        /// <summary>
        /// Složí řetězec pro připojení k serveru
        /// </summary>
        /// <returns></returns>
        public string GetUrl()
        {

            // Same rule as ServerUrl, but the https template comes from ComStarter.Core rather
            // than from this instance.
            return ServerPort == "8080" ? string.Format("http://{0}:{1}/eneschopenka/", ServerName, ServerPort) : String.Format(ComStarter.Core.BaseUri, ServerName, ServerPort);
        }
        /// <summary>
        /// Získá aktuální verzi běhového prostředí jádra neschopenky
        /// </summary>
        /// <returns></returns>
        public string GetVersion() => Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Získej atribut AssemblyVersion neschopenky.
        /// </summary>
        /// <returns></returns>
        public string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().FullName.Split(',')[1].Split('=')[1];
        }

        /// <summary>
        /// Inicializace parametrů neschopenky -- ukladá se výstup
        /// z InitializeABSc()
        /// </summary>
        /// <param name="initializeDoc"></param>
        internal void Initialize(XmlElement initializeDoc)
        {
            // The wrapper must be set before the logging below, since the CurrentWarVersionFull
            // getter needs it to fetch.
            InitializeXml = new InitializeDocW(initializeDoc);
            InitializeDoc = initializeDoc;

            Logger.ResultAndTrace(new LoggerParams("eneschopenka.war", CurrentWarVersionFull));
        }

        public void Login(string userId)
        {
            Logger.MethodAndTrace(new LoggerParams("userId", userId));

            const string extSeparator = "|";
            int number;
            // A blank id marks the user as not logged, and the empty auth id later becomes "-1".
            if (string.IsNullOrWhiteSpace(userId))
            {
                number = LoginInfoConstants.USERNOTLOGGED;
                _authUserId = string.Empty;
            }
            else
            {
                string number_str = userId;
                string extension = string.Empty;
                if (userId.Contains(extSeparator))
                {
                    // At most two parts, so "5|a|b" gives number "5" and extension "a|b"; "42|abc"
                    // gives user 42 and auth id "abc".
                    var splitted = userId.Split(new [] { extSeparator[0] }, 2, StringSplitOptions.None);
                    number_str = splitted[0];
                    extension  = splitted[1];
                }
                if (!int.TryParse(number_str, out number))
                {
                    // Thrown before any field changes, so a failed call leaves the earlier login
                    // in place.
                    throw new ArgumentException("Očekáváno číslo uživatele.", "userId");
                }
                _authUserId = extension;

            }
            _userId = number;
            // "42" or "42|" leaves the auth id empty, so it becomes "42".
            if (string.IsNullOrWhiteSpace(_authUserId))
            {
                _authUserId = _userId.ToString();
            }
            
            Logger.ResultAndTrace();
        }

        public static class LoginInfoConstants
        {
            /// <summary>
            /// LoginInfo u uživatel není inizializován
            /// </summary>
            public const int USERNOTLOGGED = -1;
        }
        #endregion
        
    }
}
