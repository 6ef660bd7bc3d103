/*
 * Serves as the COM entry object of the module. The constructor builds one shared ModulCore, a
 * CsszCaller and the DPN, NP, BIS and VALVIVEX starters, hands each of them this instance, and
 * publishes the instance in the static Inner. A host constructs it, may call AisHandle and Login,
 * then calls Init with an XML string; Init switches on logging, parses the text and passes it to
 * Initialize, which configures ServicePointManager when allowed, initializes the core and probes
 * the server version. Core, Inner, AutoShowExceptions, ExternalStore and ServerCertificatePolicy
 * are static or backed by static state, so every instance shares them.
 */
using valvivex.eNeschopenka.logger;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

using Tool = valvivex.eNeschopenka.Tools.Tool;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Vstupní COM třída modulu eNeschopenky.
    /// </summary>
    [ComVisible(true)]
    [Guid("7AA41AD2-F620-40FC-BEF1-E33D7C0B2759")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ComStarter : IDisposable
    {
        internal const string cContactHelpDesk = "Prosím proveďte aktualizaci VALVIVEX Serveru nebo se obraťte na zákaznickou podporu.";

        /// <summary>
        /// Jádro modulu.
        /// </summary>
        [ComVisible(false)]
        public static ModulCore Core { get; set; }

        /// <summary>
        /// Instance view of the static Core; assigning through any instance replaces the core seen
        /// by all instances and by every static member below.
        /// </summary>
        [ComVisible(false)]
        public ModulCore ModulCore { get => Core; set => Core = value; }

        /// <summary>
        /// Reads and writes Core directly, so Core must be assigned first (the constructor does
        /// this); with a null Core it throws NullReferenceException. Init and Initialize use it to
        /// choose between CsszException.FailException and logging then rethrowing.
        /// </summary>
        [ComVisible(true)]
        public static bool AutoShowExceptions
        {
            get => Core.AutoShowExceptions;
            set => Core.AutoShowExceptions = value;
        }

        /// <summary> Pro alcatraz.cs je užitečné vědět, že někdo něco volal.
        /// </summary>
        public static int? LastInvoke { get; internal set; } = null;
        /// <summary>
        /// Set once by Dispose and never reset, so later Dispose calls return at once.
        /// </summary>
        [ComVisible(true)]
        public Boolean Disposing { get; private set; }

        #region Nemocenská pojištění
        /// <summary>Údaje a metody k nemocenskému pojištění.</summary>
        [ComVisible(true)]
        public NemocenskePojisteni.NPStarter NP { get; set; }
        #endregion
        #region DPN
        /// <summary>Údaje a metody k DPN.</summary>
        [ComVisible(true)]
        public DPN.DPNStarter DPN { get; set; }
        #endregion
        /// <summary>Požadovaná verze serveru webové služby.</summary>
        internal int RequiredWarVersion => 5;
        #region VALVIVEX
        /// <summary>Starter služeb VALVIVEX.</summary>
        [ComVisible(true)]
        public VALVIVEXStarter VALVIVEX { get; set; }
        #endregion
        #region BIS
        /// <summary>Starter pro BIS.</summary>
        [ComVisible(true)]
        public BISStarter BIS { get; set; }
        #endregion BIS
        /// <summary>
        /// Created in the constructor with this instance and disposed just before Core.
        /// </summary>
        [ComVisible(false)]
        internal CsszCaller CsszCaller { get; set; }
        #region Metody Login, Init, Aktualizace verzí eneschopenky
        /// <summary>Přihlásí uživatele AIS.</summary>
        [ComVisible(true)]
        public void Login(String userId)
        {
            Logger.MethodAndTrace(new LoggerParams("userId", userId));
            try
            {
                Core.Login(userId);
            }
            catch (Exception e)
            {
                // Any failure from Core.Login, a CsszException included, goes to FailException
                // with code 11007 and the stack captured at this point.
                CsszException.FailException(e, 11007, "AppFailLoginUserId", new StackTrace(true));
            }
            Logger.ResultAndTrace();
        }
        /// <summary>Metoda není nyní prozatím užita.</summary>
        [ComVisible(true)]
        public void SetAlcatrazService(Object alcatrazService)
        {
        }
        /// <summary>Metoda umožňuje inicializovat sadu AIS dat, která jsou nezbytná pro další práci.</summary>
        [ComVisible(true)]
        public void Init(String initializeDoc)
        {
            // Every logging category is switched on before the input is logged, so the call below
            // runs under full logging settings whatever was configured earlier.
            LoggerSettings.Settings.LoggedInfo = true;
            LoggerSettings.Settings.LoggedHint = true;
            LoggerSettings.Settings.LoggedHttpRequest = true;
            LoggerSettings.Settings.LoggedException = true;
            LoggerSettings.Settings.LoggedHttpResponse = true;
            LoggerSettings.Settings.LoggedInputMethod = true;
            LoggerSettings.Settings.LoggedMemory = true;
            LoggerSettings.Settings.LoggedParams = true;
            LoggerSettings.Settings.LoggedResultMethod = true;
            LoggerSettings.Settings.LoggedSeparator = true;
            LoggerSettings.Settings.LoggedWarning = true;

            // The text passes through HideConnectionString first, so the content of a
            // DentistConnectionString element is replaced by *** before it is logged.
            Logger.MethodAndTrace(new LoggerParams("initializeDoc", HideConnectionString(initializeDoc)));

            try
            {
                // Parsing and initialization share one try block, so malformed XML is handled by
                // the same catch clauses as a failure inside Initialize.
                XmlDocument xDoc = UI.Tools.Xml.XmlHelper.ToXml(initializeDoc);
                Initialize(xDoc.DocumentElement);
            }
            catch (CsszException e) { throw; }
            catch (Exception e) when (AutoShowExceptions)
            {
                // Reached only for exceptions other than CsszException while AutoShowExceptions is
                // true; a CsszException leaves unchanged through the clause above before either
                // filter is tried.
                CsszException.FailException(e, 11006, "AppErrorFailInitialized", new StackTrace(true));
            }
            catch (Exception e)
            {
                // With AutoShowExceptions false the failure is logged with code 11006 and rethrown
                // with its original stack.
                Logger.Exception(e, false,
                    new LoggerParams("message", "AppErrorFailInitialized"),
                    new LoggerParams("errorCode", 11006.ToString()));
                throw;
            }
            Logger.ResultAndTrace();
        }

        /// <summary>
        /// Metoda umožňuje inicializovat sadu AIS dat, která jsou nezbytná pro další práci.
        /// </summary>
        [ComVisible(false)]
        public void Initialize(XmlElement initializeDoc)
        {
            // The null-conditional keeps a null element from failing here, and
            // HideConnectionString returns null input unchanged.
            Logger.MethodAndTrace(new LoggerParams("initializeDoc", HideConnectionString(initializeDoc?.OuterXml.ToString())));
            try
            {
                // ServicePointManager settings are process-wide, so the core decides whether this
                // module may change them; this happens before Core.Initialize and before any
                // network call.
                if (Core.AllowInitServicePointManager)
                    InitServicePointManager();

                Core.Initialize(initializeDoc);
                // HostProduct takes the AIS type only after Core.Initialize has read it from the
                // document.
                UI.UIHelper.HostProduct = Core.AisType;

                // Both thumbprint checks run on every initialization, after the core is ready and
                // before the version probe; a failure in them is handled by the catch clauses
                // below.
                UI.Tools.Helpers.CertificateHandler.TestAndInstallCertificate("9922acb71a4c2a658fa4a2c7a476d3614027797f");
                UI.Tools.Helpers.CertificateHandler.TestAndInstallCertificate("8e23fce21e8b1cf389376340fb28997e9f2a8665");

                // The returned version string is discarded here; the call is made for its side
                // effect of updating CurrentWarVersion when the server is actually queried.
                if (Tools.Tool.IsNotNullOrEmpty(Core.ServerName) && Tools.Tool.IsNotNullOrEmpty(Core.ServerPort))
                    InfoModuleVersion();
            }
            catch (CsszException e) { throw; }
            catch (Exception e) when (AutoShowExceptions)
            {
                CsszException.FailException(e, 11006, "AppErrorFailInitialized", new StackTrace(true));
            }
            catch (Exception e)
            {
                Logger.Exception(e, false,
                    new LoggerParams("message", "AppErrorFailInitialized"),
                    new LoggerParams("errorCode", 11006.ToString()));
                throw;
            }
            Logger.ResultAndTrace();
        }

        /// <summary>Skryje obsah připojovacího řetězce v textu určeném pro protokol.</summary>
        private static string HideConnectionString(string initializeDoc)
        {
            // Null or empty input is returned as is, which keeps Regex.Replace from receiving
            // null.
            if (string.IsNullOrEmpty(initializeDoc))
                return initializeDoc;
            // The lazy [\s\S]*? spans line breaks but stops at the first closing tag, so each
            // element is masked separately; <DentistConnectionString>abc</DentistConnectionString>
            // becomes <DentistConnectionString>***</DentistConnectionString>.
            return System.Text.RegularExpressions.Regex.Replace(initializeDoc,
                @"(<DentistConnectionString>)[\s\S]*?(</DentistConnectionString>)", "$1***$2");
        }

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created instance;
        /// Dispose does not clear it.
        /// </summary>
        [ComVisible(false)]
        public static ComStarter Inner { get; set; } = null;

        /// <summary>
        /// Each construction replaces the static Core with a fresh ModulCore, so creating a second
        /// instance swaps the core used by the first one. Core is created before the parts that are
        /// handed this instance.
        /// </summary>
        public ComStarter()
        {
            Core = new ModulCore(null);
            CsszCaller = new CsszCaller(this);
            DPN = new DPN.DPNStarter(this);
            NP = new NemocenskePojisteni.NPStarter(this);
            BIS = new BISStarter(this);
            VALVIVEX = new VALVIVEXStarter(this);
            Inner = this;
        }

        /// <summary>
        /// Guarded by Disposing, so repeated calls do nothing. Parts are disposed in the exact
        /// reverse of their creation order, ending with the shared static Core, which is disposed
        /// but left assigned.
        /// </summary>
        public void Dispose()
        {
            if (this.Disposing)
                return;
            this.Disposing = true;
            VALVIVEX.Dispose();
            BIS.Dispose();
            NP.Dispose();
            DPN.Dispose();
            CsszCaller.Dispose();
            Core.Dispose();
            Logger.Result();
        }

        /// <summary>
        /// Vrátí verzi serveru a požadovanou verzi ve tvaru "verze/požadovaná".
        /// </summary>
        [ComVisible(true)]
        public string InfoModuleVersion()
        {
            // Case-insensitive comparison of Core.AisType with a product code.
            bool IsProduct(string ProduktCode)
            {
                return string.Equals((Core.AisType), ProduktCode, StringComparison.OrdinalIgnoreCase);
            }
            var version = "";
            var warVersion = 0;
            // An empty server name or port, or any of the four listed AIS types, gives "0/0"
            // without contacting the server.
            if (Core.ServerName != "" && Core.ServerPort != ""
                && !IsProduct("AMICUS")
                && !IsProduct("CLINICOM")
                && !IsProduct("DENTIST")
                && !IsProduct("GALNOBEX"))
            {
                // When the initialize document does not enable eNeschopenka, the result is "0/"
                // plus the required version, i.e. "0/5", and no request is made.
                if (!Core.InitializeXml.TryGetEneschopenkaEnable())
                    version = $"{0}/{RequiredWarVersion.ToString()}";
                else
                    using (var service = new WsServices(2000))
                    {
                        try
                        {
                            // The server version is read from Core.ServerUrl; for example, a
                            // reported 6 yields "6/5".
                            warVersion = service.WarVersion(Core.ServerUrl, out string warVersionFull);
                            ModulCore.CurrentWarVersion = warVersion;
                            ModulCore.CurrentWarVersionFull = warVersionFull;
                        }
                        catch
                        {
                            // Any failure of the request is swallowed: CurrentWarVersion becomes
                            // 0, warVersion stays 0, and the method returns "0/5" instead of
                            // throwing.
                            ModulCore.CurrentWarVersion = 0;
                        }
                        version = $"{warVersion}/{RequiredWarVersion}";
                    }
            }
            else
                version = $"0/0";
            return version;
        }
        /// <summary>
        /// Nastaví handle vlastníka dialogů.
        /// </summary>
        /// <param name="dlgOwner">Handle z Alcatraze</param>
        [ComVisible(true)]
        public void AisHandle(IntPtr dlgOwner)
        {
            // Only stores the handle in ModulCore.DlgOwner; the value is not checked.
            ModulCore.DlgOwner = dlgOwner;
        }

        /// <summary>
        /// Pro modul slouží k převodu kódu chyby na text stringu.
        /// </summary>
        /// <param name="errorCode">Kód chyby v AIS kontrakta</param>
        /// <returns> Popis chyby.</returns>
        [ComVisible(true)]
        public string ErrorCodeToString(int errorCode)
        {
            // Delegates entirely to CsszException.CodeToDescription.
            return CsszException.CodeToDescription(errorCode, true, null);
        }
        #endregion Metody Login, Init

        /// <summary>
        /// Reads and writes CertStoreHelper.ExternalStore, so the list is shared by all instances
        /// rather than held per object.
        /// </summary>
        [ComVisible(false)]
        public List<X509Certificate2> ExternalStore
        {
            get => CertStoreHelper.ExternalStore;
            set => CertStoreHelper.ExternalStore = value;
        }

        /// <summary>
        /// Static default with BypassCertificateValidation false, created once per process and
        /// shared by all instances.
        /// </summary>
        [ComVisible(false)]
        public static ServerCertificatePolicy ServerCertificatePolicy { get; set; } =
            new ServerCertificatePolicy
            {
                BypassCertificateValidation = false
            };

        /// <summary>Nastaví ServicePointManager </summary>
        [ComVisible(false)]
        public static void InitServicePointManager()
        {
            // Speeds up connections
            System.Net.ServicePointManager.CheckCertificateRevocationList = false;
            // Disables TCP keep-alive for connections opened afterwards; the two zero intervals
            // matter only when keep-alive is enabled.
            System.Net.ServicePointManager.SetTcpKeepAlive(false, 0, 0);
            // Flags are OR-ed onto the current SecurityProtocol, so this only adds protocols and
            // never removes one already set. Configuration defaults are tls11 off, tls12 on and
            // tls13 on.
            if (UI.Tools.Helpers.ConfigurationHelper.ReadBool("tls11", false))
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls11;
            if (UI.Tools.Helpers.ConfigurationHelper.ReadBool("tls12", true))
                System.Net.ServicePointManager.SecurityProtocol |= System.Net.SecurityProtocolType.Tls12;
            // Cast from its numeric value under a local name, so it is OR-ed in the same way as
            // the named enum members.
            const System.Net.SecurityProtocolType Tls13 = (System.Net.SecurityProtocolType)12288;
            if (UI.Tools.Helpers.ConfigurationHelper.ReadBool("tls13", true))
                System.Net.ServicePointManager.SecurityProtocol |= Tls13;
        }
    }
}
