/*
 * Maps a module name to the assembly and starter type that implement it, checks version thresholds
 * for each module, and prepares and injects the services a loaded module needs. The constructor
 * stores the name and tries to load the assembly named by GetAssemblyName; a load error is only
 * traced and leaves the assembly field null. GenerateInitializeElement builds a standalone
 * InitializeDoc XML element from connection details and a manifest. InicializeModule pushes
 * services into an already created starter object by reflection, choosing them from the starter's
 * assembly version and from the interfaces implemented in the constructor's assembly. Module names
 * are matched exactly and case-sensitively, and unlisted names fall through to defaults.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using valvivex.lib.CustomerData;
using valvivex.lib.Token;
using VALVIVEX.Tools.Alcatraz;

namespace raldezo
{
    /// <summary>
    /// инициализатор модуля
    /// </summary>
    internal class ModuleInitializer
    {
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(ModuleInitializer).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(ModuleInitializer), "1");
        /// <summary>
        /// Module key such as "ebooking", kept exactly as passed in; every switch in the class
        /// compares against this raw value.
        /// </summary>
        private readonly string moduleName;
        
        /// <summary>
        /// Null when loading failed. IsInitPossible() then passes a null version, and
        /// ContainsInterface depends on this field being loaded.
        /// </summary>
        private readonly Assembly assembly;

        /// <summary>
        /// конструктор 
        /// </summary>
        /// <param name="moduleName">имя модуля</param>
        public ModuleInitializer(string moduleName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+ModuleInitializer|{DateTime.Now:o}");
            this.moduleName = moduleName;
            try
            {
                // Loads by the short name from GetAssemblyName, e.g. "etrzby" → "ETrzby".
                assembly = Assembly.Load(GetAssemblyName(moduleName));
            }
            catch (Exception ex)
            {
                // A load failure is only traced, so construction itself does not fail for a module
                // that is absent; later calls see a null assembly.
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|*ModuleInitializer|{DateTime.Now:o}|{ex.Message}");
            }
        }

        /// <summary>
        /// проверяет реализацию интерфейса, вспомогательный метод
        /// </summary>
        /// <param name="interfaceName"></param>
        /// <returns></returns>
        private bool ContainsInterface(string interfaceName)
        {
            // Walks every type in the module assembly and compares the full name of each interface
            // it implements with interfaceName, returning true at the first exact match. Because
            // it compares name strings rather than Type objects, a same-named interface counts
            // even if it comes from another loaded copy of its assembly.
            var result = false;
            try
            {
                foreach (var type in assembly.GetTypes())
                {
                    foreach (var iface in type.GetInterfaces())
                    {
                        if (iface.FullName == interfaceName)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                // If any type cannot be loaded, GetTypes throws before the loop starts, and the
                // whole check answers false even if a loadable type implements the interface; each
                // loader error is traced.
                result = false;
                foreach (var exception in ex.LoaderExceptions)
                {
                    Trace.WriteLineIf(ssIntf.Enabled,
                        $"[{ssIntf.DisplayName}]|*ContainsIntefcese|{DateTime.Now:o}|{exception.Message}");
                }
            }

            return result;
        }

        /// <summary>
        /// возвращает имя сборки по имени модуля
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public static string GetAssemblyName(string moduleName)
        {
            // Examples: "dorrilin" → "MSQLclim"; an unlisted name such as "foo" → "valvivex.foo".
            switch (moduleName)
            {
                case "dorrilin":
                    return "MSQLclim";
                case "ebooking":
                    // Reads the appSettings key ebooking64 on every call. Only the exact value "1"
                    // picks EBooking32; any other value, or a missing key, gives EBooking.
                    if ("1".Equals(ConfigurationManager.AppSettings["ebooking64"]))
                    {
                        return "EBooking32";
                    }
                    else
                    {
                        return "EBooking";
                    }
                case "etrzby":
                    return "ETrzby";
                case "emessage":
                    return "eMessage";
                case "ecommunication":
                    return "valvivex.etransaction";
                case "edavky":
                    return "ECommunicationSQLitePersistor";
                case "erecept":
                    return "valvivex.eRecept";
                case "talkey":
                    return "valvivex.talkey";
                case "erepository":
                    return "ERepository";
                case "zdravel":
                    return "valvivex.zdravel";
                case "treatment":
                    return "valvivex.treatment";
                case "eneschopenka":
                    return "valvivex.eNeschopenka";
                case "edokument":
                    return "EDokument";
                default:
                    return $"valvivex.{moduleName}";
            }
        }

        /// <summary>
        /// возвращает имя типа по имени модуля
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        public static string GetTypeName(string moduleName)
        {
            // Full name of the module's starter type. It covers the same thirteen names as
            // GetAssemblyName, and an unlisted "foo" becomes "valvivex.foo.ComStarter". ebooking
            // gets the same type name whichever assembly the ebooking64 setting selects.
            switch (moduleName)
            {
                case "dorrilin":
                    return "DORRILIN.ComDatabaseClient";
                case "ebooking":
                    return "EBooking.ComStarter";
                case "emessage":
                    return "EMessage.Sms.Starter";
                case "ecommunication":
                    return "valvivex.eneschopenka.ECommunicationStarter";
                case "edavky":
                    return "ECommunication.ComStarter";
                case "etrzby":
                    return "ETrzby.ComStarter";
                case "erecept":
                    return "valvivex.eRecept.EReceptSender";
                case "talkey":
                    return "valvivex.talkey.ComStarter";
                case "erepository":
                    return "ERepository.ComStarter";
                case "zdravel":
                    return "valvivex.zdravel.ComStarter";
                case "treatment":
                    return "valvivex.ozp.lecebneplany.COMEntryPoint";
                case "eneschopenka":
                    return "valvivex.eNeschopenka.eNeschopenkaSender";
                case "edokument":
                    return "EDokument.Starter";
                default:
                    return $"valvivex.{moduleName}.ComStarter";
            }
        }

        /// <summary>
        /// generuje элемент "Initialize"
        /// </summary>
        /// <param name="aisDbId"></param>
        /// <param name="manifest"></param>
        /// <param name="aisType"></param>
        /// <param name="aisUrl"></param>
        /// <param name="serverName"></param>
        /// <param name="serverPort"></param>
        /// <param name="isMissingComMsmHandle"></param>
        /// <param name="dentistConnectionString"></param>
        /// <param name="amicusG2SharedFolderRootDir"></param>
        /// <param name="serial"></param>
        /// <returns></returns>
        public XmlElement GenerateInitializeElement(string aisDbId, XmlElement manifest, string aisType, string aisUrl, string serverName, string serverPort, bool isMissingComMsmHandle, string dentistConnectionString, string amicusG2SharedFolderRootDir, string serial)
        {
            // Returns null when moduleName is blank. Otherwise it returns the root of a new
            // document, with children in this order: AisDbid (only if non-blank), a deep copy of
            // manifest, NetType (only for PCDOKTOR), ServerName, ServerPort, ConnectionString,
            // G2SharedFolderRootDir, and Serial (only if non-blank). The four middle elements are
            // always appended, whatever their values.
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+GenerateInitializeElement|{DateTime.Now:o}");
            XmlElement newInitLicenseChild = null;

            if (!string.IsNullOrWhiteSpace(moduleName))
            {
                moduleName.ToLowerInvariant();

                // завернем
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                // The document's XmlResolver was cleared above, so nothing external is resolved.
                // This InitializeDoc root is the element returned.
                var body = doc.CreateElement("InitializeDoc");
                doc.AppendChild(body);

                if (!string.IsNullOrWhiteSpace(aisDbId))
                {
                    var aisDbIdElement = doc.CreateElement("AisDbid");
                    aisDbIdElement.InnerText = aisDbId;
                    body.AppendChild(aisDbIdElement);
                }

                // ImportNode with deep set to true copies manifest and its whole subtree into this
                // document and leaves the caller's node untouched. Appending the caller's node
                // directly would throw, because it belongs to another document.
                var manifestClone = doc.ImportNode(manifest, true);
                body.AppendChild(manifestClone);

                // в байте 9 четвери знака - типа сети - 0 - DCOM, 1 - CACHE, 2 - CON
                if (aisType == "PCDOKTOR")
                {
                    string netType;
                    if (aisUrl.StartsWith("cache://"))
                    {
                        netType = "1";
                    }
                    else if (aisUrl.StartsWith("dcom://"))
                    {
                        if (isMissingComMsmHandle)
                        {
                            netType = "0";
                        }
                        else
                        {
                            netType = "2";
                        }
                    }
                    else
                    {
                        throw new ArgumentException($"url {aisUrl} není podporováno");
                    }
                    var netTypeElement = doc.CreateElement("NetType");
                    netTypeElement.InnerText = netType;
                    body.AppendChild(netTypeElement);
                }

                var serverNameElement = doc.CreateElement("ServerName");
                serverNameElement.InnerText = serverName;
                body.AppendChild(serverNameElement);

                var serverPortElement = doc.CreateElement("ServerPort");
                serverPortElement.InnerText = serverPort;
                body.AppendChild(serverPortElement);

                var dentistConnectionStringElement = doc.CreateElement("ConnectionString");
                dentistConnectionStringElement.InnerText = dentistConnectionString;
                body.AppendChild(dentistConnectionStringElement);

                var amicusG2SharedFolderRootDirElement = doc.CreateElement("G2SharedFolderRootDir");
                amicusG2SharedFolderRootDirElement.InnerText = amicusG2SharedFolderRootDir;
                body.AppendChild(amicusG2SharedFolderRootDirElement);

                if (!string.IsNullOrWhiteSpace(serial))
                {
                    var serialElement = doc.CreateElement("Serial");
                    serialElement.InnerText = serial;
                    body.AppendChild(serialElement);
                }
                // DocumentElement is body itself. The element stays owned by this new document, so
                // a caller placing it in another document has to import it there too.
                newInitLicenseChild = doc.DocumentElement;
            }

            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-GenerateInitializeElement|{DateTime.Now:o}|{(newInitLicenseChild?.OuterXml ?? string.Empty)}");  
            return newInitLicenseChild;
        }

        /// <summary>
        /// Функция для инициализации модуля
        /// </summary>
        /// <param name="starter">инстанция модуля</param>
        /// <param name="clientRaw">клиент</param>
        /// <param name="alcatrazService">Alcatraz сервис для calendab a dhota</param>
        public void InicializeModule(object starter, ClientRaw clientRaw, IAlcatrazService alcatrazService)
        {
            // Returns at once for a null starter. The version that gates Alcatraz and token
            // injection is read from the starter object's own assembly, while the interface checks
            // inspect the assembly loaded by the constructor. The steps run in a fixed order
            // (Alcatraz, token service, customer data, core client, server core service), and the
            // later checks are independent, so one module can receive several services.
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+InicializeModule|{DateTime.Now:o}|{moduleName}|{starter}|{alcatrazService}");
            if (starter == null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InicializeModule|{DateTime.Now:o}|{moduleName}");
                return;
            }

            Type starterType = starter.GetType();
            Version assemblyVersion = starterType.Assembly.GetName().Version;

            if (alcatrazService != null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|assemblyVersion|{DateTime.Now:o}|{moduleName}|{assemblyVersion}|{starterType}");
                if (moduleName == "edavky")
                {
                    if (new Version("1.3.3.414").CompareTo(assemblyVersion) <= 0)
                    {
                        // Late-bound read of a public property with no arguments; a null result
                        // skips the injection.
                        var applicationSettings = starterType.InvokeMember("ApplicationSettings", BindingFlags.GetProperty, null, starter, new object[] { });
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|applicationSettings|{DateTime.Now:o}|{moduleName}");
                        if (applicationSettings != null)
                        {
                            Type concreteApplicationSettingsType = applicationSettings.GetType();
                            if (alcatrazService != null)
                            {
                                Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|setting alcatraz|{DateTime.Now:o}|{moduleName}");
                                concreteApplicationSettingsType.InvokeMember("AlcatrazService", BindingFlags.SetProperty, null, applicationSettings, new object[] { alcatrazService });
                            }
                        }
                    }
                    else
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|edavky too old for init alcatraz|{DateTime.Now:o}");
                    }
                }
                else if (IsSetAlcatrazServicePossible(assemblyVersion))
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|setting alcatraz|{DateTime.Now:o}|{moduleName}");
                    // Other modules receive the service through a public SetAlcatrazService method
                    // that takes one argument, called only when their version meets
                    // IsSetAlcatrazServicePossible.
                    starterType.InvokeMember("SetAlcatrazService", BindingFlags.InvokeMethod, null, starter, new object[] { alcatrazService });
                }
                else
                {
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|assembly too old for init alcatraz|{DateTime.Now:o}");
                }
            }
            // Built on every call, even when neither condition below holds. CanUseService gets the
            // starter's version and the module name, so a module whose assembly lacks ITokenClient
            // can still be served.
            var tokeService = new Tokeny.TokenServiceBuilder(clientRaw).Build();
            // если интерфейс ITokenClient ИЛИ какие то модули
            if (ContainsInterface("valvivex.lib.Token.ITokenClient") || tokeService.CanUseService(assemblyVersion, moduleName))
            {
                tokeService.InvokeMember(starter);
            }

            // если valvivex.lib.CustomerData.ICustomerDataClient
            if (ContainsInterface("valvivex.lib.CustomerData.ICustomerDataClient"))
            {
                // Each ContainsInterface call rescans every type of the module assembly from the
                // start.
                var customerData = new CustomerData.CustomerDataBuilder(clientRaw).Build();
                customerData.InvokeMember(starter);
            }

            // если valvivex.lib.Common.ICoreClient
            if (ContainsInterface("valvivex.lib.Common.ICoreClient"))
            {
                var clientService = new ClientServices.ClientService();
                clientService.InvokeMember(starter);
            }

            // если valvivex.lib.cgmserver.IServerCoreServiceClient
            if (ContainsInterface("valvivex.lib.cgmserver.IServerCoreServiceClient"))
            {
                var serverCoreService = new cgmserver.ServerCoreService();
                serverCoreService.InvokeMember(starter);
            }
            
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|-InicializeModule|{DateTime.Now:o}|{moduleName}");
        }

        // Client.VelsaToInitialize calls these forms: the version is the one of the module assembly loaded by the constructor,
        // the values it has no part in stay empty.
        public bool IsInitPossible() => IsInitPossible(assembly?.GetName().Version);

        /// <summary>
        /// A null serial leaves out the Serial element, while ConnectionString and
        /// G2SharedFolderRootDir are still appended with no value.
        /// </summary>
        public XmlElement GenerateInitializeElement(string aisDbId, XmlElement manifest, string aisType, string aisUrl, string serverName, string serverPort, bool isMissingComMsmHandle)
            => GenerateInitializeElement(aisDbId, manifest, aisType, aisUrl, serverName, serverPort, isMissingComMsmHandle, null, null, null);

        /// <summary>
        /// Each threshold case is true when version is equal to or above the listed one.
        /// Version.CompareTo ranks null below any version, so a null version fails those cases.
        /// etrzby, velsato and unlisted names, eneschopenka among them, are true for any version.
        /// Example for ebooking 1.0.1.3000: it passes here (≥ 1.0.1.2506) and in IsLoginPossible (≥
        /// 1.0.1.1869), but fails IsSetAlcatrazServicePossible (&lt; 1.0.1.3892).
        /// </summary>
        public bool IsInitPossible(Version version)
        {
            switch (this.moduleName)
            {
                case "dorrilin":
                    return new Version("1.1.2.161").CompareTo(version) <= 0;
                case "ebooking":
                    return new Version("1.0.1.2506").CompareTo(version) <= 0;
                case "emessage":
                    return new Version("1.0.0.66").CompareTo(version) <= 0;
                case "etrzby":
                    return true;
                case "ecommunication":
                    return new Version("1.0.0.46").CompareTo(version) <= 0;
                case "edavky":
                    return new Version("1.3.3.315").CompareTo(version) <= 0;
                case "velsato":
                    return true;
                case "erecept":
                    return new Version("1.1.0.59").CompareTo(version) <= 0;
                case "talkey":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "erepository":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "zdravel":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "treatment":
                    return new Version("1.0.0.6").CompareTo(version) <= 0;
                case "edokument":
                    return new Version("1.0.0.189").CompareTo(version) <= 0;
                default:
                    return true;
            }
        }

        public bool IsLoginPossible(Version version)
        {
            switch (this.moduleName)
            {
                case "dorrilin":
                    return new Version("1.1.2.161").CompareTo(version) <= 0;
                case "ebooking":
                    return new Version("1.0.1.1869").CompareTo(version) <= 0;
                case "emessage":
                    return new Version("1.0.0.68").CompareTo(version) <= 0;
                case "etrzby":
                    return true;
                case "ecommunication":
                    return new Version("1.0.0.46").CompareTo(version) <= 0;
                case "edavky":
                    return new Version("1.3.3.315").CompareTo(version) <= 0;
                case "erecept":
                    return new Version("1.1.0.59").CompareTo(version) <= 0;
                case "talkey":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "erepository":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "zdravel":
                    return new Version("1.0.0.0").CompareTo(version) <= 0;
                case "treatment":
                    return new Version("1.0.0.6").CompareTo(version) <= 0;
                case "edokument":
                    return new Version("1.0.0.189").CompareTo(version) <= 0;
                case "velsato":
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gates the SetAlcatrazService call in InicializeModule. velsato, ecommunication, edavky,
        /// etrzby, talkey and erepository are false for any version; edavky still gets the service
        /// through its own branch in InicializeModule.
        /// </summary>
        public bool IsSetAlcatrazServicePossible(Version version)
        {
            switch (this.moduleName)
            {
                case "dorrilin":
                    return new Version("1.1.2.161").CompareTo(version) <= 0;
                case "zdravel":
                    return new Version("1.1.0.2").CompareTo(version) <= 0;
                case "treatment":
                    return new Version("1.0.0.7").CompareTo(version) <= 0;
                case "ebooking":
                    return new Version("1.0.1.3892").CompareTo(version) <= 0;
                case "emessage":
                    return new Version("1.0.0.90").CompareTo(version) <= 0;
                case "erecept":
                    return new Version("1.1.0.83").CompareTo(version) <= 0;
                case "edokument":
                    return new Version("1.0.0.189").CompareTo(version) <= 0;
                case "velsato":
                    return false;
                case "ecommunication":
                    return false;
                case "edavky":
                    return false;
                case "etrzby":
                    return false;
                case "talkey":
                    return false;
                case "erepository":
                    return false;
                default:
                    return true;
            }
        }
    }
}
