using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.ComponentModel;

using ETrzby.Configuration;
using ETrzby.Helpers;
using InitializeDocW = valvivex.interaction.InitializeDocW;

namespace ETrzby
{
    /// <summary>
    /// Main entry point to module for COM clients. 
    /// Moreover, compared to the class <see cref="ETrzby.Starter"/>
    /// it has implemented exception handling and logging.
    /// </summary>
    [ComVisible(true)]
    [Description("Main entry point to module for COM clients. Moreover, compared to the class Starter it has implemented exception handling and logging.")]
    [Guid("F35763AA-EF0F-4048-8285-8396A3521E89")]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class ComStarter : IComStarter
    {
        /// <summary>
        /// User number meaning that no user is logged in.
        /// </summary>
        public const int USERNOTLOGGED = -1;

        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComStarter).Name.ToLowerInvariant(), String.Concat("Protokoluje rozhrani ", typeof(ComStarter).ToString()), "1");

        private Starter inner;
        private XmlElement initializeDoc;
        private string _authUserId = String.Empty;
        private int _userId = USERNOTLOGGED;

        /// <summary>
        /// <para>Hodnota vlastnosti určuje zda-li má je obslužný kód <em>modulu</em> povinen/oprávněn před předáním výjimky
        /// vyvolané na úrovni <em>modulu</em> rozhraním <see cref="IComStarter"/> zpátky do <em>aplikace</em>
        /// tuto zachytit a <strong><em>vyřešit</em></strong>. Pokud je hodnota vlastnosti nastavena na <c>false</c>, 
        /// tak je <em>aplikace</em> povinna vyvolání <em>modulu</em> obalit <c>try - catch</c> (_comStarter.Starter.AutoResolveExceptions 
        /// by měla mít v takovém případě hodnotu <c>false</c>). Pokud je hodnota vlastnosti nastavena na <c>true</c>, 
        /// pak s předané výjimky nemusí být ověřeno, že je <strong><em>vyřešena</em></strong>, ale <strong><em>je
        /// povinností <em>aplikace</em> obalit vyvolání <em>modulu</em> </strong> <c>try - catch</c> <strong><em>tak
        /// aby chyby nepronikly až do uživatelského rozhraní aplikace</em></strong> (_comStarter.Starter.AutoResolveExceptions 
        /// by měla mít v takovém případě hodnotu <c>true</c>). V obou případech by aplikace měla být připravena i na
        /// to, že mimo platná <c>HRESULT</c> bude vracet i <c>0x80004005</c> (Unspecified error). Například při
        /// selhání tichého startu není textový obsah systémové výjimky ani na úrovni textu výjimky, ani na úrovni
        /// <em>inner exceptions</em> redistribuován a <em>aplikace</em> nebude tudíž nikdy schopna zjistit, co
        /// bylo příčinou selhání tichého startu.</para>
        /// <para>Výchozí hodnota vlastnosti je uložena v konfiguračním souboru <em>modulu</em> 
        /// (<c>ETrzby.dll.config</c>) v sekci <c>appSettings</c> s klíčem
        /// <c>Common_AutoResolveExceptions</c>. V případě absence je přebírána hodnota zabudovaná do
        /// konfigurace v kompilaci <em>modulu</em>.</para>
        /// </summary>
        [Description("Specifies if unhandled exceptions are first autohandled by ETrzby module before unhandled exception propagation back to client application. Default value is kept in ETrzby.dll.config and this inner config can be accessed via Defaults class.")]
        public bool AutoResolveExceptions { get; set; } = Defaults.Instance.Common.AutoResolveExceptions;

        /// <summary>
        /// Parameterless constructor for use from COM.
        /// </summary>
        public ComStarter()
        {
            try
            {
                VALVIVEX.Tools.BlackBoxTraceListener l = new VALVIVEX.Tools.BlackBoxTraceListener("blacklist");
                if (!Trace.Listeners.Contains(l))
                {
                    Trace.Listeners.Add(l);
                }
                inner = new Starter();
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>Initializes inner object. Must be called to pass list of startup parameters, before any other methods are called, except properties.</summary>
        /// <param name="initializeDoc">XML list of startup parameters in Initialize element</param>
        public void Initialize(XmlElement initializeDoc)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Initialize|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), (null == initializeDoc ? "null" : initializeDoc.OuterXml)));
                this.initializeDoc = initializeDoc;
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Initialize|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>Returns settings in xml format.</summary>
        public UserSettings Configuration
        {
            get
            {
                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+Configuration.get", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    UserSettings retValue = inner.Configuration;
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-Configuration.get|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retValue));
                    return retValue;
                }
                catch (Exception ex)
                {
                    ProcessException(0, ex);
                    throw;
                }
            }
            set
            {
                try
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+Configuration.set|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
                    inner.Configuration = value;
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-Configuration.set", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                }
                catch (Exception ex)
                {
                    ProcessException(0, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Splits login string into user number and optional authentication user id separated by '|'.
        /// Empty login string means no logged user.
        /// </summary>
        /// <param name="userId">Login string</param>
        /// <param name="userIDInt">User number or <see cref="USERNOTLOGGED"/></param>
        /// <param name="authUserId">Authentication user id or empty string</param>
        private static void ParseLoginString(string userId, out int userIDInt, out string authUserId)
        {
            authUserId = String.Empty;
            if (String.IsNullOrWhiteSpace(userId))
            {
                userIDInt = USERNOTLOGGED;
                return;
            }
            string userPart = userId;
            string authPart = String.Empty;
            char separator = '|';
            if (userId.Contains(separator.ToString()))
            {
                string[] parts = userId.Split(new char[] { separator }, 2, StringSplitOptions.None);
                userPart = parts[0];
                authPart = parts[1];
            }
            if (!Int32.TryParse(userPart, out userIDInt))
                throw new ArgumentException("Očekáváno číslo uživatele.", "userId");
            authUserId = authPart;
        }

        /// <summary>
        /// Standard login.
        /// Empty user id uninitializes the inner object, otherwise the inner object is initialized using the startup parameters passed by <see cref="Initialize(XmlElement)"/>.
        /// </summary>
        /// <param name="userId">User number, optionally followed by '|' and authentication user id</param>
        public void Login(string userId)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), userId));
                int userIdInt;
                string authUserId;
                ParseLoginString(userId, out userIdInt, out authUserId);
                _userId = userIdInt;
                _authUserId = authUserId;
                if (USERNOTLOGGED == userIdInt)
                {
                    inner.UnInitialize();
                }
                else
                {
                    InitializeDocW doc = new InitializeDocW(this.initializeDoc);
                    InitParams ip = new InitParams
                    {
                        ServerName = doc.ServerName,
                        AisType = doc.AisType,
                        AisUrl = doc.AisUrl,
                        ProductName = doc.AisType,
                        Username = _userId.ToString(CultureInfo.InvariantCulture)
                    };
                    string serial;
                    if (doc.TryGetSerial(out serial))
                        ip.LicenceSerial = serial;
                    ip.SetPassword("NoneShallPass");
                    inner.Initialize(ip);
                }
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), userId));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>Initializes inner object. Must be called to pass list of startup parameters, before any other methods are called, except properties.</summary>
        /// <param name="initParamsXml">XML object as COM stream to pass startup parameters</param>
        public void InitXml(VALVIVEX.Tools.ComTypes.IStream initParamsXml)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+InitializeXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                InitParams ip = new InitParams();
                using (var loggedInput = new MemoryStream())
                {
                    using (var inputStream = new VALVIVEX.Tools.Helpers.DataStreamFromComStream(initParamsXml))
                    using (var outputStream = new TeeInputStream(inputStream, loggedInput))
                        ip.GetXmlPersistor().LoadFromStream(outputStream);
                    try
                    {
                        XmlDocument initParamsDoc = new XmlDocument { XmlResolver = null };
                        loggedInput.Flush();
                        loggedInput.Seek(0, SeekOrigin.Begin);
                        initParamsDoc.Load(loggedInput);
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|initParamsXml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), initParamsDoc.OuterXml));
                    }
                    catch (Exception loggingEx)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|failed to log input xml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loggingEx));
                    }
                }
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+Initialize|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ip));
                inner.Initialize(ip);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-Initialize", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-InitializeXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>Initializes inner object. Must be called to pass list of startup parameters, before any other methods are called, except properties.</summary>
        /// <param name="initParams">Structure of startup parameters</param>
        public void Init(InitParams initParams)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+Initialize|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), initParams));
                inner.Initialize(initParams);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-Initialize", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// The intended purpose is for debugging to quickly verify functionality of an already instantiated module <see cref="ETrzby.ComStarter"/> and show it inside some envelope.
        /// </summary>
        /// <param name="text">The text to be incorporated into a return value string. Provided to distinguishe between two different instances by test framework of allowing reusable use of inner objects.</param>
        /// <returns></returns>
        public string Test(string text)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+Test|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), text));
                var retVal = inner.Test(text);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-Test|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Compared to the version <see cref="SendTrzbaChecked(int, Trzba)"/> 
        /// the xml file is passed as a output parameter represented by circa DOMDocument since 
        /// special COM-visible format supported in .NET was never intended to 
        /// be exposed to BO. Similar but not identical story for input parameter 
        /// that is passed as a url of file store in the same folder as the calling BO app.
        /// </summary>
        /// <param name="dlgOwnerHandle"></param>
        /// <param name="trzbaXml"></param>
        /// <param name="sendResultLiteXml"></param>
        public void SendTrzbaXmlChecked(int dlgOwnerHandle, VALVIVEX.Tools.ComTypes.IStream trzbaXml, VALVIVEX.Tools.ComTypes.IStream sendResultLiteXml)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+SendTrzbaCheckedXml|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle));
            try
            {
                Trzba trzba = new Trzba();
                using (var loggedInput = new MemoryStream())
                {
                    using (var inputStream = new VALVIVEX.Tools.Helpers.DataStreamFromComStream(trzbaXml))
                    using (var outputStream = new TeeInputStream(inputStream, loggedInput))
                        trzba.GetXmlPersistor().LoadFromStream(outputStream);
                    try
                    {
                        XmlDocument trzbaXmlDoc = new XmlDocument { XmlResolver = null };
                        loggedInput.Flush();
                        loggedInput.Seek(0, SeekOrigin.Begin);
                        trzbaXmlDoc.Load(loggedInput);
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|trzbaXmlText|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), trzbaXmlDoc.OuterXml));
                    }
                    catch (Exception loggingEx)
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|failed to log input xml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), loggingEx));
                    }
                }
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+SendTrzbaChecked|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle, trzba));
                SendResultLite resultLite = inner.SendTrzbaChecked(hWnd, trzba);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-SendTrzbaChecked|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), resultLite));
                string resultXmlText = resultLite.ToXml();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|resultXmlText|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), resultXmlText));
                XMLDOMDocumentManipulator manip = new XMLDOMDocumentManipulator(sendResultLiteXml);
                if (manip.IsXMLDOMDocumentSupported())
                {
                    XmlDocument resultXmlDoc = new XmlDocument { XmlResolver = null };
                    resultXmlDoc.LoadXml(resultXmlText);
                    using (var output = new MemoryStream()) // better than sadly not supported XmlWriter { XmlResolver = null, }
                    {
                        resultXmlDoc.Save(output);
                        output.Flush();
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|saving using IXMLDOMDocument.load|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), output.Length));
                        manip.SaveToXMLDOMDocument(output.ToArray());
                    }
                }
                else
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|saving using SaveToComStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                    resultLite.GetXmlPersistor().SaveToComStream(sendResultLiteXml, 65001);
                }
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
            finally
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-SendTrzbaCheckedXml|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle));
            }
        }

        /// <summary>
        /// Opens dialog for online fiscal recognition (Assisted dialog - the end user enters the data required to recognize the receipt. If the form is incomplete, the receipt will be locally recognized.)
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        /// <param name="trzba">Object trzba defining fiscal data to be recognized.</param>
        public ISendResultLite SendTrzbaChecked(int dlgOwnerHandle, Trzba trzba)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+SendTrzbaChecked|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle, trzba));
                SendResultLite resultLite = inner.SendTrzbaChecked(hWnd, trzba);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-SendTrzbaChecked|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), resultLite));
                return resultLite;
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog window for editing configuration settings of this module.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        public void EditConfiguration(int dlgOwnerHandle)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+EditConfiguration|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle));
                inner.EditConfiguration(hWnd);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-EditConfiguration", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog window for editing server configuration settings of this module.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        public void EditServerConfiguration(int dlgOwnerHandle)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+EditServerConfiguration|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle));
                inner.EditServerConfiguration(hWnd);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-EditServerConfiguration", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for list of sales records by filter.
        /// </summary>
        /// <param name="filter">Object that contains filter critexia</param>
        /// <returns>List of sales records</returns>
        public ITrzbaRecord[] LoadTrzbaRecords(TrzbaFilter filter)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecords|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), filter));
                TrzbaRecord[] retVal = inner.LoadTrzbaRecords(filter);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecords|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for list of sales records by filter.
        /// </summary>
        /// <param name="filterXml">Object that contains filter critexia</param>
        /// <param name="trzbaRecordsXml">Object that should contain list of sales records</param>
        public void LoadTrzbaRecordsXml(VALVIVEX.Tools.ComTypes.IStream filterXml/*IXMLDOMDocument*/, VALVIVEX.Tools.ComTypes.IStream trzbaRecordsXml/*IXMLDOMDocument*/)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                TrzbaFilter filter = PcdrStreamSerializer.ParseTrzbaFilter(filterXml);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecords|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), filter));
                TrzbaRecord[] trzbaRecords = inner.LoadTrzbaRecords(filter);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecords|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), trzbaRecords));
                if (null == trzbaRecords) trzbaRecords = new TrzbaRecord[0];
                PcdrStreamSerializer.TrzbaRecords2IStream(trzbaRecordsXml, trzbaRecords, null);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for list of sales records by list of receipt guid.
        /// </summary>
        /// <param name="guids">List of sales receipts guids</param>
        /// <returns>List of sales records</returns>
        public ITrzbaRecord[] LoadTrzbaRecordsByGuids(string[] guids)
        {
            try
            {
                Guid[] guidArr = Array.ConvertAll(guids, (string G) => { return new Guid(G); });
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsByGuids|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), guids));
                TrzbaRecord[] retVal = inner.LoadTrzbaRecordsByGuids(guidArr);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsByGuids|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for list of sales records by list of receipt guid.
        /// </summary>
        /// <param name="guidsXml">Object defining list of guids to be retrievied.</param>
        /// <param name="trzbaRecordsXml">Object xml file for received object trzbaRecord list.</param>
        public void LoadTrzbaRecordsByGuidsXml(VALVIVEX.Tools.ComTypes.IStream guidsXml/*IXMLDOMDocument*/, VALVIVEX.Tools.ComTypes.IStream trzbaRecordsXml/*IXMLDOMDocument*/)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsByGuidsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                Dictionary<Guid, string> guids = PcdrStreamSerializer.ParseGuidsFromIStream(guidsXml).ToDictionary(guidText => { return new Guid(guidText); });
                Guid[] guidsArr = guids.Keys.ToArray();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsByGuids|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), String.Join(",", guidsArr)));
                TrzbaRecord[] trzbaRecords = inner.LoadTrzbaRecordsByGuids(guidsArr);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsByGuids|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), trzbaRecords));
                if (null == trzbaRecords) trzbaRecords = new TrzbaRecord[0];
                PcdrStreamSerializer.TrzbaRecords2IStream(trzbaRecordsXml, trzbaRecords, guids);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsByGuidsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for count of sales records by filter.
        /// </summary>
        /// <param name="filter">Object that contains filter critexia</param>
        /// <returns>Count of sales records</returns>
        public int LoadTrzbaRecordsCount(TrzbaFilter filter)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsCount|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), filter));
                var retVal = inner.LoadTrzbaRecordsCount(filter);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsCount|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog window for inspecting object trzbaRecord list according to filter.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        /// <param name="filter">Object that contains filter critexia</param>
        public void ShowTrzbaRecords(int dlgOwnerHandle, TrzbaFilter filter)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+ShowTrzbaRecords|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle, filter));
                inner.ShowTrzbaRecords(hWnd, filter);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-ShowTrzbaRecords", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog window for inspecting object trzbaRecord list according to filter.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        /// <param name="filterXml">Object that contains filter critexia</param>
        public void ShowTrzbaRecordsXml(int dlgOwnerHandle, VALVIVEX.Tools.ComTypes.IStream filterXml)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+ShowTrzbaRecordsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                TrzbaFilter filter = PcdrStreamSerializer.ParseTrzbaFilter(filterXml);
                inner.ShowTrzbaRecords(hWnd, filter);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-ShowTrzbaRecordsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog window showing receipt details with the specified guid.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        /// <param name="guid">Receipt guid to be described in the dialog</param>
        public void ShowTrzbaRecordDetails(int dlgOwnerHandle, string guid)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Guid tguid = new Guid(guid);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+ShowTrzbaRecordDetails|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle, guid));
                inner.ShowTrzbaRecordDetails(hWnd, tguid);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-ShowTrzbaRecordDetails", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog for sending online receipts that have not been sent yet.
        /// This dialog is already integrated into user interface that is shown on the startup unless the option is switched off in the configuration UI accessible via <see cref="ETrzby.ComStarter.EditConfiguration(int)"/>.
        /// But for users using another EET software side by side this method can be used to invoke such dialog separatelly.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        public void VerifyAllRecordsAreSent(int dlgOwnerHandle)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+VerifyAllRecordsAreSent|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle));
                inner.VerifyAllRecordsAreSent(hWnd);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-VerifyAllRecordsAreSent", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Asks server for count of sales records by filter.
        /// </summary>
        /// <param name="filterXml">Object that contains filter criteria</param>
        /// <returns>Count of sales records</returns>
        public string LoadTrzbaRecordsCountXml(VALVIVEX.Tools.ComTypes.IStream filterXml)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+LoadTrzbaRecordsCountXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                TrzbaFilter filter = PcdrStreamSerializer.ParseTrzbaFilter(filterXml);
                int recordsCount = inner.LoadTrzbaRecordsCount(filter);
                string result = recordsCount.ToString(CultureInfo.InvariantCulture);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-LoadTrzbaRecordsCountXml|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
                return result;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Opens dialog for fiscal recognition without any business logic and local offline recognition included. 
        /// Used for testing of specific receipts with numeric values predefined.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle (or value zero for no handle) to the parent form.</param>
        /// <param name="trzba">Object trzba defining fiscal data to be recognized.</param>
        public void ShowTestForm(int dlgOwnerHandle, Trzba trzba)
        {
            try
            {
                ApplyVisualSettings();
                System.Windows.Forms.IWin32Window hWnd = WindowFromHandle(dlgOwnerHandle);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+ShowTestForm|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dlgOwnerHandle, trzba));
                inner.ShowTestForm(hWnd, trzba);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-ShowTestForm", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates EPlatby starter.
        /// Due to Vista restrictions, such call is available only from primary process.
        /// </summary>
        /// <param name="dlgOwnerHandle">Handle of form, which will be parent form of any dialogs (may be <c>0</c>).</param>
        /// <returns>An object implementing the <see cref="EPlatby.IComEPlatbyStarter"/> interface.</returns>
        public object CreateEPlatbyStarter(int dlgOwnerHandle)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+CreateEPlatbyStarter", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                object retVal = new EPlatby.ComEPlatbyStarter();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-CreateEPlatbyStarter|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(dlgOwnerHandle, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns service (server, client in this case) contract/API version number.
        /// Max value is 2147483647.
        /// Used for plugin compatibility control by caller.
        /// </summary>
        /// <returns>Version number</returns>
        public int GetServerContractVersion()
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetServerContractVersion", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                int contractVersion = inner.GetServerContractVersion();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetServerContractVersion|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), contractVersion));
                return contractVersion;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Return certificate expiration date and time which expires temporally first for the selected jednotka and pokladna.
        /// </summary>
        /// <param name="eic">EIC whose certificate is to be examined</param>
        /// <param name="id_jednotky">Optional code of the useage unit to narrow down search range</param>
        /// <param name="id_pokl">Unique identifier of pokladna within the usage unit</param>
        /// <returns>Local certificate expiration time in the current time zone. For OLE Automation client, it is represented by nullable type <c>Date</c>. DateTime.MinValue is mapped to <c>NULL</c>.</returns>
        public DateTime GetEarliestCertificateExpirationTime(string eic, int id_jednotky, string id_pokl)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetEarliestCertificateExpirationTime|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), eic, id_jednotky, id_pokl));
                int? valIdJednotky = id_jednotky >= 0 ? (int?)id_jednotky : null;
                if (null != valIdJednotky)
                {
                    if (String.IsNullOrWhiteSpace(eic))
                        throw new ArgumentNullException("eic", "Pokud je zadána evidenční jednotka, musí být zadáno i EIČ.");
                }
                else
                {
                    if (!String.IsNullOrWhiteSpace(id_pokl))
                        throw new ArgumentNullException("id_jednotky", "Pokud je zadána pokladna, musí být zadána i evidenční jednotka.");
                }
                DateTime? retVal = inner.GetEarliestCertificateExpirationTime(eic, valIdJednotky, id_pokl);
                DateTime result = retVal.HasValue ? retVal.Value : DateTime.FromOADate(0);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetEarliestCertificateExpirationTime|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
                return result;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns service (server, client in this case) configuration. The operation requires calling process to have read access to the application settings stored on the server in the database.
        /// At the beginning of implementation is a query into local cached out-of-box application configuration and in case of any exception is reraised. Such error may be occurred mostly due to the lack of only the above read access rights, but can be caused also by other issues like network communication errors.
        /// </summary>
        /// <returns>Settings of the service</returns>
        public IServerConfiguration GetServerConfiguration()
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetServerConfiguration", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                ServerConfiguration srvCfg = inner.GetServerConfiguration();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetServerConfiguration|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), srvCfg));
                return srvCfg;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns service (server, client in this case) configuration serialized in XML. The operation requires calling process to have read access to the application settings stored on the server in the database.
        /// </summary>
        /// <returns>Settings of the service as string.</returns>
        public string GetServerConfigurationAsXml()
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetServerConfigurationAsXml", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                var result = inner.GetServerConfiguration().ToXml();
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetServerConfigurationAsXml|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));
                return result;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns service (server, client in this case) configuration serialized in XML. The operation requires calling process to have read access to the application settings stored on the server in the database.
        /// </summary>
        /// <param name="targetStream">COM closed output stream.</param>
        /// <param name="codePage">Code page used by the stream as numeric value - 65001 should be used for UTF8 with BOM or 1200/1201 for text with BOM.</param>
        public void GetServerConfigurationAsXmlToStream(VALVIVEX.Tools.ComTypes.IStream targetStream, int codePage)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetServerConfigurationAsXmlToStream|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), targetStream));
                inner.GetServerConfiguration().SaveToComStream(targetStream, codePage);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetServerConfigurationAsXmlToStream", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns certificate valid to date and other verified certificate data.
        /// </summary>
        /// <param name="eic">EIC whose certificate is to be examined</param>
        /// <param name="id_jednotky">Optional code of the useage unit to narrow down search range</param>
        /// <param name="id_pokl">Unique identifier of pokladna within the usage unit</param>
        /// <returns>Certificate status object.</returns>
        public ICertificateRuleStatus GetCertificateRuleStatus(string eic, int id_jednotky, string id_pokl)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|+GetCertificateRuleStatus|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), eic, id_jednotky, id_pokl));
                CertificateRuleStatus retVal = inner.GetCertificateRuleStatus(eic, id_jednotky, id_pokl);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|{1}|-GetCertificateRuleStatus|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
                return retVal;
            }
            catch (Exception ex)
            {
                ProcessException(0, ex);
                throw;
            }
        }

        /// <summary>
        /// Create IWin32Window object from handle.
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        private static System.Windows.Forms.IWin32Window WindowFromHandle(int handle)
        {
            var ptr = new IntPtr(handle);
            System.Windows.Forms.IWin32Window dlgOwner = null;
            if (ptr != IntPtr.Zero)
            {
                dlgOwner = System.Windows.Forms.Control.FromHandle(ptr);
                if (null == dlgOwner)
                    dlgOwner = (System.Windows.Forms.IWin32Window)System.Windows.Forms.NativeWindow.FromHandle(ptr) ?? new VALVIVEX.Tools.UI.CriticalError.WindowWrapper(ptr);
            }
            return dlgOwner;
        }

        /// <summary>
        /// Common util method that enables application configuration of visual control for the calling form by the BO.
        /// </summary>
        private static void ApplyVisualSettings()
        {
            if (ModuleSettings.EnableVisualStyles)
            {
                System.Windows.Forms.Application.EnableVisualStyles();
            }
            try
            {
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(ModuleSettings.UseCompatibleTextRendering);
            }
            catch (InvalidOperationException)
            {
                // zjistíme, že per process settingu není možné nastavit dvakrát
            }
        }

        /// <summary>
        /// <para>Obslužný mechanismus pro odchytávání výjimek, které při běhu programu vzniknou. Ukládá je do trace protokolu a pokud je povoleno i řeší.</para>
        /// <para>Výsledkem použití obslužného mechanismu je, že se funkce buď uspěšně dovede a vrátí výsledek nebo je vyhozena výjimka jen v případě, že funkci
        /// není možno provést.</para>
        /// </summary>
        /// <param name="ex">Vzniklá výjimka. Parametr není v žádném případě smí být NULL (není kontrolováno).</param>
        private void ProcessException(int dlgOwnerHandle, Exception ex)
        {
            Trace.WriteLine(ex);
            if (AutoResolveExceptions)
            {
                ApplyVisualSettings();
                VALVIVEX.Tools.UI.Common.BaseFormTemplate<ETrzby.UI.ETrzbyGuiParams>.ShowError(WindowFromHandle(dlgOwnerHandle), ex);
            }
        }
    }
}
