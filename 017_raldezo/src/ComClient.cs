/*
 * Wraps one shared Client, held in inner, behind a COM-visible class. Nearly every call goes to
 * inner, with trace lines written before and after, and exceptions turned into reported failures,
 * return codes or rethrows. The constructor must run first. It attaches the optional file trace
 * listener, resolves or creates the Client, and builds the ComWsClient and the optional
 * MedevioHttpServer on top of it. XML results go to the caller's IStream, either directly or
 * through a byte buffer for DOMDocument targets. Many catch blocks rethrow instead of reporting
 * when AisType is "DENTIST".
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Xsl;
using valvivex.lib;
using raldezo.VelsaTo;
using raldezo.pcdrctl;
using raldezo.pdfgen;
using raldezo.Usage;
using raldezo.Warmup2;
using VALVIVEX.Tools.Alcatraz;
using Dialog.Goblin;

namespace raldezo
{
    /// <summary>
    /// The fixed Guid gives the class a stable COM class identifier, so existing COM registrations
    /// keep resolving to this type when it is rebuilt.
    /// </summary>
    [Guid("8FA9F3E0-75BD-494D-AC9B-34155F9E5B48")]
    [ComVisible(true)]
    public class ComClient
    {
        /// <summary>
        /// Shared by all instances. The display name is the lowercased class name. Each trace line
        /// starts with that name in square brackets. The default value "1" keeps tracing on when
        /// the configuration file has no entry for this switch.
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(ComClient).Name.ToLowerInvariant(), String.Format("Protokoluje rozhranni {0}", typeof(ComClient)), "1");

        /// <summary>
        /// Built from inner in the constructor, so it talks to the same Client as this object. It
        /// also feeds GetG2OpenPatientObs.
        /// </summary>
        private ComWsClient comWsClient;

        /// <summary>
        /// The single Client that almost every member forwards to. It is assigned once in the
        /// constructor and never replaced, so AisType, AisUrl and the services all reflect its
        /// current state.
        /// </summary>
        private Client inner;
        /// <summary>
        /// Stays null unless the "medeviolocalserver" app setting is exactly "1".
        /// GetG2OpenPatientObs and Dispose both check for null before using it.
        /// </summary>
        private MEDEVIO.MedevioHttpServer medevioHttpServer;
        /// <summary>
        /// Set to a UsageDeffered in the constructor. Dispose nulls it, so a later AppendUsage
        /// fails inside its own try and is only logged.
        /// </summary>
        private Usage.IUsage usage = null;
        /// <summary>
        /// Created when the field is initialized and only handed out through the GoblinController
        /// property. This class never disposes or re-creates it.
        /// </summary>
        private Goblin.GoblinController goblinController = new Goblin.GoblinController();

        public ComClient()
        {
            // When the "DorrilinLog" app setting is missing, no file listener is added. The trace
            // switch still controls output to any other listeners.
            string traceFileName = ConfigurationManager.AppSettings["DorrilinLog"];
            if (traceFileName != null)
            {
                // Any failure while opening the log file is swallowed. A bad path only loses the
                // file trace and never stops the client from being built.
                try
                {
                    // Trace.Listeners is process-wide. Looking the listener up by name keeps a
                    // second ComClient from opening the same file again and writing every line
                    // twice.
                    if (Trace.Listeners["dorrilin"] == null)
                    {
                        // Append keeps earlier runs' output. FileShare.ReadWrite lets other
                        // processes, or later instances, open the same log file at the same time.
                        Stream stream = new FileStream(traceFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                        StreamWriter writer = new StreamWriter(stream);
                        // AutoFlush pushes each trace line to disk at once, so the log stays
                        // complete even if the process ends without flushing.
                        writer.AutoFlush = true;

                        Trace.Listeners.Add(new TextWriterTraceListener(writer, "dorrilin"));
                    }
                }
                catch
                {
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|creating client|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ValvivexContainer container = new ValvivexContainer();

            // The usage recorder is created before the Client. AppendUsage only needs this object,
            // not inner.
            usage = new raldezo.Usage.UsageDeffered();

            Client client = null;
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|creating singleton client|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                // The "singleton" registration is tried first. The "as Client" cast yields null
                // when the resolved implementation is some other IClientDirect type, which then
                // falls through to the fallback below.
                client = container.Resolve<IClientDirect>("singleton") as Client;
            }
            catch (Exception e)
            {
                // A resolution failure is logged and not thrown, so construction always continues
                // to the fallback.
                ValvivexContainer.LogException(e, "Nepodařilo se resolvovat IClientDirect");
                client = null;
            }
            // A fresh Client built on the same container is used when resolution threw, returned
            // null, or returned a non-Client implementation.
            if (client == null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|creating client|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                client = new Client(container);
            }
            this.inner = client;

            // This must come after inner is assigned, because the ComWsClient is built on that
            // Client.
            this.comWsClient = new ComWsClient(inner);

            string medevioLocalServer = ConfigurationManager.AppSettings["medeviolocalserver"];
            // Only the exact string "1" enables the local HTTP server. "true", " 1" or a missing
            // setting all leave medevioHttpServer null.
            if ("1".Equals(medevioLocalServer))
            {
                this.medevioHttpServer = new MEDEVIO.MedevioHttpServer();
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.ComClient|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// These getters read inner on every access, so after InitAis or ChangeAis they report the
        /// new values. ChangeAis and the "DENTIST" checks rely on this.
        /// </summary>
        public string AisDbId { get { return inner.AisDbId; } }

        public string AisType { get { return inner.AisType; } }

        public string AisUrl { get { return inner.AisUrl; } }

        /// <summary>
        /// Returns whatever inner exposes, untyped for COM. The exit trace line prints the returned
        /// object via string formatting.
        /// </summary>
        public object ValvivexAssitConnector
        {
            get
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ValvivexAssitConnector.get|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
                var r = inner.ValvivexAssitConnector;
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-ValvivexAssitConnector.get|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), r));
                return r;
            }
        }

        /// <summary>
        /// Used by every method that calls WaitServicesStatus before reaching inner. The
        /// ComMsmHandle setter also pushes the handle here.
        /// </summary>
        public ICgmserverServices cgmserverServices { get { return inner.CgmserverServices; } }

        public string ValvivexServerUrl { get { return inner.ValvivexServerUrl; } }

        /// <summary>
        /// Reads and writes touch different objects. The setter writes the handle to inner first
        /// and then to cgmserverServices, but the getter reads only inner. The two copies stay
        /// equal only while every change goes through this setter.
        /// </summary>
        public object ComMsmHandle
        {
            set
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComClient.setComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), value));
                inner.ComMsmHandle = value;
                this.cgmserverServices.ComMsmHandle = value;
            }
            get
            {
                var comMsmHandle = inner.ComMsmHandle;
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComClient.getComMsmHandle|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), comMsmHandle));
                return comMsmHandle;
            }
        }

        public Goblin.GoblinController GoblinController
        {
            get
            {
                return this.goblinController;
            }
        }

        /// <summary>
        /// Serializes the backup manifest from inner, indented, into the caller's stream. Any
        /// failure is reported through FailException and then rethrown to the COM caller.
        /// </summary>
        public void AisBackupGetManifest(IStream manifest)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.AisBackupGetManifest|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            try
            {
                var xManifest = inner.AisBackupGetManifest();

                Stream stream;
                var redirect = false;

                // An MSXML DOMDocument cannot be written as a stream. Its XML is collected in a
                // MemoryStream and handed over as bytes through load after writing. Any other
                // IStream is wrapped by StreamAdaptor and written to directly.
                var domDoc = manifest as NETMSXML2.DOMDocument;
                if (domDoc != null)
                {
                    // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                    stream = new MemoryStream();
                    redirect = true;
                }
                else
                {
                    stream = new StreamAdaptor(manifest);
                }

                using (stream)
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true;
                    // The writer is disposed before Flush and ToArray. Disposing it forces all
                    // buffered XML into the stream, so the byte array passed to load is complete.
                    using (var writer = XmlWriter.Create(stream, settings))
                    {
                        xManifest.WriteTo(writer);
                    }

                    stream.Flush();

                    if (redirect)
                    {
                        var bytes = ((MemoryStream) stream).ToArray();
                        // load returning false means the DOMDocument rejected the bytes. This
                        // becomes a COMException, which the outer catch reports and rethrows.
                        if (!domDoc.load(bytes))
                        {
                            throw new COMException("Nepodařilo se načíst XML.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComStarter.AisBackupGetManifest", new StackTrace(true));
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.AisBackupGetManifest|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Writes a combined response document into doc and returns the bool from
        /// AisGetInfoByUrlWithAisInit as a string. When silent is non-blank and not "0", failures
        /// are rethrown without being reported.
        /// </summary>
        public string AisGetInfoByUrl(string AisType, string AisUrl, IStream doc, string silent = null)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.AisGetInfoByUrl|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, silent));
            var replacementResult = false;
            try
            {
                // Passing 0 as the window handle waits for the services with no parent window
                // before the AIS lookup runs.
                cgmserverServices.WaitServicesStatus(0);

                System.Xml.XmlElement AisManifest;
                string ServerName;
                string ServerPort;
                Guid AisDbId;

                // The manifest, server name, port and database id come back through out
                // parameters. Only AisManifest and AisDbId are read below. The server name and
                // port are written from inner's properties instead.
                replacementResult = inner.AisGetInfoByUrlWithAisInit(AisType, AisUrl, out AisManifest, out ServerName, out ServerPort, out AisDbId);
                Stream stream;
                var redirect = false;

                var domDoc = doc as NETMSXML2.DOMDocument;
                if (domDoc != null)
                {
                    // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                    stream = new MemoryStream();
                    redirect = true;
                }
                else
                {
                    stream = new StreamAdaptor(doc);
                }

                using (stream)
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (var writer = XmlWriter.Create(stream, settings))
                    {
                        // Output layout: a response root holding a result element with server
                        // data, followed by serverResponse wrapping a SOAP Envelope/Body. Inside
                        // the body is AisGetInfoByUrlResponse, which carries the result, the
                        // manifest and the same server data again.
                        writer.WriteStartElement("response");
                        writer.WriteStartElement("result");
                        writer.WriteElementString("ServerName", inner.ServerName);
                        writer.WriteElementString("ServerPort", inner.ServerPort);
                        // Guid.ToString() uses the hyphenated 8-4-4-4-12 form here, unlike Backup
                        // and Restore, which use the 32-digit "N" form.
                        writer.WriteElementString("AisDbId", AisDbId.ToString());
                        writer.WriteEndElement();
                        writer.WriteStartElement("serverResponse");
                        writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                        writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                        writer.WriteStartElement("AisGetInfoByUrlResponse", "http://cz.valvivex.com/");
                        // XmlConvert writes lowercase "true" or "false". The method's return value
                        // uses Convert.ToString, which gives "True" or "False". The same outcome
                        // appears with different casing in the XML and in the returned string.
                        writer.WriteElementString("AisGetInfoByUrlResult", "http://cz.valvivex.com/", XmlConvert.ToString(replacementResult));
                        writer.WriteStartElement("AisManifest", "http://cz.valvivex.com/");

                        // A null manifest leaves the AisManifest element empty instead of failing.
                        // The elements that follow are still written.
                        if (AisManifest != null)
                        {
                            AisManifest.WriteTo(writer);
                        }

                        writer.WriteEndElement();
                        writer.WriteElementString("ServerName", "http://cz.valvivex.com/", inner.ServerName);
                        writer.WriteElementString("ServerPort", "http://cz.valvivex.com/", inner.ServerPort);
                        writer.WriteElementString("AisDbId", "http://cz.valvivex.com/", AisDbId.ToString());
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    stream.Flush();

                    if (redirect)
                    {
                        var bytes = ((MemoryStream) stream).ToArray();
                        if (!domDoc.load(bytes))
                        {
                            throw new COMException("Nepodařilo se načíst XML.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The silent switch only suppresses reporting. For example, silent "1" skips
                // FailException while null, "" or "0" report it. The exception is rethrown in all
                // cases.
                if (String.IsNullOrWhiteSpace(silent) || "0".Equals(silent))
                {
                    ValvivexContainer.FailException(e, "raldezo.ComClient.AisGetInfoByUrl", new StackTrace(true));
                }
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.AisGetInfoByUrl|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            // Convert.ToString on a bool yields "True" or "False". This is reached only when no
            // exception occurred.
            return Convert.ToString(replacementResult);
        }

        /// <summary>
        ///     !!!NEZAVOLAT PROSIM V WORKER THREADU!!!
        /// </summary>
        /// <param name="AisManifest"></param>
        /// <param name="ServerName"></param>
        /// <param name="ServerPort"></param>
        /// <param name="AisDbId"></param>
        /// <returns></returns>
        public bool AisGetInfoByUrlXml(out XmlElement AisManifest, out string ServerName, out string ServerPort, out Guid AisDbId)
        {
            // Waits for the services with no parent window and then returns inner's result and out
            // values unchanged. A failure is reported and rethrown, so the out values are never
            // seen on error.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.AisGetInfoByUrlXml|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            bool r;
            try
            {
                this.cgmserverServices.WaitServicesStatus(0);
                r = inner.AisGetInfoByUrl(out AisManifest, out ServerName, out ServerPort, out AisDbId);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComStarter.AisGetInfoByUrlXml", new StackTrace(true));
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.AisGetInfoByUrlXml|{1}|", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return r;
        }

        /// <summary>
        /// Runs TryAisInitModule and writes the returned manifest into doc, inside a
        /// response/serverResponse SOAP envelope. Whether a failure gets reported depends on how
        /// far the call got.
        /// </summary>
        public string AisInitModule(String dbIdText, string moduleName, Int32 moduleVersion, IStream doc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.AisInitModule|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), dbIdText, moduleName, moduleVersion));

            // Null means TryAisInitModule itself threw. true or false means it returned, and any
            // later exception came while writing the response.
            bool? replacementResult = null;
            var forceUpdateCaption = String.Empty;
            try
            {
                XmlElement AisManifest;

                replacementResult = inner.TryAisInitModule(dbIdText, moduleName, moduleVersion, out AisManifest);

                Stream stream;
                var redirect = false;

                var domDoc = doc as NETMSXML2.DOMDocument;
                if (domDoc != null)
                {
                    // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                    stream = new MemoryStream();
                    redirect = true;
                }
                else
                {
                    stream = new StreamAdaptor(doc);
                }

                using (stream)
                {
                    var settings = new XmlWriterSettings();
                    settings.Indent = true;
                    using (var writer = XmlWriter.Create(stream, settings))
                    {
                        writer.WriteStartElement("response");
                        // The result element is written empty. Unlike AisGetInfoByUrl, no server
                        // data is added.
                        writer.WriteElementString("result", "");
                        writer.WriteStartElement("serverResponse");
                        writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                        writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                        writer.WriteStartElement("AisInitModuleResponse", "http://cz.valvivex.com/");
                        writer.WriteStartElement("AisManifest", "http://cz.valvivex.com/");
                        AisManifest.WriteTo(writer);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    stream.Flush();

                    if (redirect)
                    {
                        var bytes = ((MemoryStream) stream).ToArray();
                        if (!domDoc.load(bytes))
                        {
                            throw new COMException("Nepodařilo se načíst XML.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is reported when TryAisInitModule threw (no value) or returned
                // true. When it returned false, the later exception is rethrown without
                // FailException. Every path rethrows.
                if (!replacementResult.HasValue || replacementResult.Value)
                {
                    ValvivexContainer.FailException(e, "raldezo.ComClient.AisInitModule", new StackTrace(true));
                }
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.AisInitModule|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return forceUpdateCaption;
        }

        /// <summary>
        /// Starts the AIS with the parsed database id and product codes, then writes an empty SOAP
        /// AisStartResponse into doc. There is no try block, so any exception reaches the COM
        /// caller without being reported through ValvivexContainer.
        /// </summary>
        public void AisStart(string dbId, string serial, string key, string productCodes, IStream doc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AisStart|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, serial, key, productCodes));
            // new Guid throws FormatException for text that is not a GUID, before inner is called
            // and before doc is touched.
            Guid guid = new Guid(dbId);
            // Codes are separated by '|'. For example, "A|B|" becomes ["A", "B", ""], with the
            // trailing empty entry kept. A null productCodes throws here.
            string[] productCodesArr = productCodes.Split('|');
            // The output is written only after inner.AisStart returns. If it throws, doc is left
            // untouched.
            inner.AisStart(guid, serial, key, productCodesArr);
            Stream stream;
            var redirect = false;
            var domDoc = doc as NETMSXML2.DOMDocument;
            if (domDoc != null)
            {
                // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                stream = new MemoryStream();
                redirect = true;
            }
            else
            {
                stream = new StreamAdaptor(doc);
            }
            using (stream)
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                // No XML declaration is written. The buffer or stream holds only the Envelope
                // element and its content.
                settings.OmitXmlDeclaration = true;
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteElementString("AisStartResponse", "http://cz.valvivex.com/", "");
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                stream.Flush();

                if (redirect)
                {
                    var bytes = ((MemoryStream) stream).ToArray();
                    if (!domDoc.load(bytes))
                    {
                        throw new COMException("Nepodařilo se načíst XML.");
                    }
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AisStart|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), dbId, serial, key, productCodes));
        }

        /// <summary>
        /// Subscribes through inner and writes the returned manifest and subscription Guid into
        /// doc. The returned status is "true" when the Guid is non-empty, otherwise "false".
        /// </summary>
        public string AisSubscribe(string AisType, string AisUrl, string Certificate, IStream doc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.AisSubscribe|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, Certificate));
            XmlElement AisManifest;
            Guid replacementResult = inner.AisSubscribe(out AisManifest, AisType, AisUrl, Certificate);
            // Guid.Empty counts as failure. XmlConvert gives lowercase text, so the result is
            // "true" or "false", not "True" or "False".
            string status = XmlConvert.ToString(replacementResult != Guid.Empty);

            Stream stream;
            var redirect = false;

            var domDoc = doc as NETMSXML2.DOMDocument;
            if (domDoc != null)
            {
                // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                stream = new MemoryStream();
                redirect = true;
            }
            else
            {
                stream = new StreamAdaptor(doc);
            }

            using (stream)
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                using (var writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("response");
                    writer.WriteElementString("result", "");
                    writer.WriteStartElement("serverResponse");
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("AisSubscribeResponse", "http://cz.valvivex.com/");
                    // The raw Guid is written even when it is Guid.Empty. The caller sees all
                    // zeros in the XML, next to a "false" return value.
                    writer.WriteElementString("AisSubscribeResult", "http://cz.valvivex.com/", replacementResult.ToString());
                    writer.WriteStartElement("AisManifest", "http://cz.valvivex.com/");
                    AisManifest.WriteTo(writer);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                }

                stream.Flush();

                if (redirect)
                {
                    var bytes = ((MemoryStream) stream).ToArray();
                    if (!domDoc.load(bytes))
                    {
                        throw new COMException("Nepodařilo se načíst XML.");
                    }
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.AisSubscribe|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), AisType, AisUrl, Certificate, status));
            return status;
        }

        /// <summary>
        /// Returns 1 when the password change and the saving of the output document both succeed.
        /// Returns -1 after reporting any exception. Nothing is rethrown.
        /// </summary>
        public int AlcatrazChangePassword(string oldPassword, string newPassword, IStream alcatrazInputDoc, IStream alcatrazOutputDoc)
        {
            // Only whether each password is null gets traced, so the password text never reaches
            // the log.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexChangePassword.AlcatrazChangePassword|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), oldPassword == null, newPassword == null, alcatrazInputDoc, alcatrazOutputDoc));
            int result = 0;

            try
            {
                string outputDataHandle;
                string alcatrazData;
                string alcatrazSignature;

                // The input document is split into data and signature. inner works on those
                // strings, and the handle it returns is saved with the data into the output
                // document.
                raldezo.Alcatraz.AlcatrazServiceHelper.LoadAlcatrazDocument(alcatrazInputDoc, out alcatrazData, out alcatrazSignature);
                inner.AlcatrazChangePassword(oldPassword, newPassword, alcatrazData, alcatrazSignature, out outputDataHandle);
                raldezo.Alcatraz.AlcatrazServiceHelper.SaveAlcatrazDocument(alcatrazOutputDoc, alcatrazData, outputDataHandle);

                result = 1;
            }
            catch (Exception exception)
            {
                result = -1;
                ValvivexContainer.FailException(exception, "ChangePassword");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexChangePassword.AlcatrazChangePassword|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), oldPassword == null, newPassword == null, alcatrazInputDoc, alcatrazOutputDoc, result));

            return result;
        }

        /// <summary>
        /// Returns 1 on success, or 0 after reporting an exception. The initial -1 is always
        /// overwritten, because one of the two branches always runs.
        /// </summary>
        public int AlcatrazDeleteCredential(int hwnd, string target)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazDeleteCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target));

            try
            {
                inner.AlcatrazDeleteCredential(hwnd, target);

                result = 1;
            }
            catch (Exception exception)
            {
                result = 0;
                ValvivexContainer.FailException(exception, "AlcatrazDeleteCredential");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazDeleteCredential|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target, result));
            return result;
        }

        /// <summary>
        /// Generates new data through inner and stores it in alcatrazOutputDoc. Returns 1 on
        /// success or -1 after reporting a failure, with no rethrow.
        /// </summary>
        public int AlcatrazGenerate(string password, IStream alcatrazOutputDoc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexGenerate.AlcatrazGenerate|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, alcatrazOutputDoc));
            int result = 0;

            try
            {
                string outputDataHandle;
                string alcatrazData;

                inner.AlcatrazGenerate(password, out outputDataHandle, out alcatrazData);
                raldezo.Alcatraz.AlcatrazServiceHelper.SaveAlcatrazDocument(alcatrazOutputDoc, outputDataHandle, alcatrazData);

                result = 1;
            }
            catch (Exception exception)
            {
                result = -1;
                ValvivexContainer.FailException(exception, "Generate");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexGenerate.AlcatrazGenerate|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, alcatrazOutputDoc, result));
            return result;
        }

        /// <summary>
        /// Fills targets with the names from inner joined by '|'. For example, ["a", "b"] becomes
        /// "a|b", and a null array becomes "". Returns 1 on success or 0 on failure. On failure
        /// targets keeps the value it came in with.
        /// </summary>
        public int AlcatrazGetTargets(int hwnd, string zamId, IStream alcatrazInputDoc, ref string targets)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazGetTargets|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, targets, zamId, alcatrazInputDoc));

            try
            {
                string alcatrazData;
                string alcatrazSignature;

                raldezo.Alcatraz.AlcatrazServiceHelper.LoadAlcatrazDocument(alcatrazInputDoc, out alcatrazData, out alcatrazSignature);
                string[] rawTargets = inner.AlcatrazGetTargets(hwnd, zamId, alcatrazData);

                // Without this null check, string.Join would throw on a null array and a plain
                // empty result would look like a failure.
                if (rawTargets != null)
                {
                    targets = string.Join("|", rawTargets);
                }
                else
                {
                    targets = string.Empty;
                }

                result = 1;
            }
            catch (Exception exception)
            {
                result = 0;
                ValvivexContainer.FailException(exception, "AlcatrazGetTargets");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazGetTargets|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, targets));

            return result;
        }

        /// <summary>
        /// Loads one saved credential. Returns 1 when found, or 0 when inner returns null, in which
        /// case both ref outputs are set to "". Returns -1 on an exception, which is only logged,
        /// not reported.
        /// </summary>
        public int AlcatrazLoadCredential(int hwnd, string target, ref string loginName, ref string password)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazLoadCredential|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target, loginName, password != null));

            try
            {
                ISimpleCredential credential = inner.AlcatrazLoadCredential(hwnd, target);

                // Null fields of a found credential are turned into "" so the COM caller never
                // receives a null string.
                if (credential != null)
                {
                    loginName = credential.LoginName ?? "";
                    password = credential.Password ?? "";

                    result = 1;
                }
                else
                {
                    loginName = "";
                    password = "";

                    result = 0;
                }
            }
            catch (Exception exception)
            {
                // On an exception the ref parameters keep the values they came in with. Only the
                // -1 result signals the error.
                result = -1;
                ValvivexContainer.LogException(exception, "AlcatrazLoadCredential");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazLoadCredential|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target, loginName, password != null));

            return result;
        }

        /// <summary>
        /// Same result codes as AlcatrazLoadCredential: 1 found, 0 not found with empty outputs, -1
        /// on exception. Here the credential is read with the loaded document, the user ids and a
        /// password, and an exception goes through FailException instead of LogException.
        /// </summary>
        public int AlcatrazLoadCredentialUser(int hwnd, IStream alcatrazInputDoc, string userId, string authUserId, string alcatrazPassword, string target, ref string loginName, ref string password)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, userId, authUserId, alcatrazPassword != null, target, loginName, password != null));

            try
            {
                string alcatrazData;
                string alcatrazSignature;

                raldezo.Alcatraz.AlcatrazServiceHelper.LoadAlcatrazDocument(alcatrazInputDoc, out alcatrazData, out alcatrazSignature);

                ISimpleCredential credential = inner.AlcatrazLoadCredentialUser(hwnd, alcatrazData, alcatrazSignature, userId, authUserId, alcatrazPassword, target);

                if (credential != null)
                {
                    loginName = credential.LoginName ?? "";
                    password = credential.Password ?? "";

                    result = 1;
                }
                else
                {
                    loginName = "";
                    password = "";

                    result = 0;
                }
            }
            catch (Exception exception)
            {
                result = -1;
                ValvivexContainer.FailException(exception, "AlcatrazLoadCredentialUser");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, userId, authUserId, alcatrazPassword != null, target, loginName, password != null));

            return result;
        }

        /// <summary>
        /// Returns 1 on success. On failure the code taken from the exception decides the result:
        /// codes above 1 are returned negated, for example 3 gives -3, without reporting. Any other
        /// case is reported and returns the initial -1.
        /// </summary>
        public int AlcatrazLogin(string password, IStream alcatrazInputDoc)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazLogin|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, alcatrazInputDoc));

            try
            {
                string alcatrazData;
                string alcatrazSignature;

                raldezo.Alcatraz.AlcatrazServiceHelper.LoadAlcatrazDocument(alcatrazInputDoc, out alcatrazData, out alcatrazSignature);

                inner.AlcatrazLogin(password, alcatrazData, alcatrazSignature);

                result = 1;
            }
            catch (Exception exception)
            {
                var resultCode = raldezo.Alcatraz.AlcatrazServiceHelper.ExtractAlcatrazError(exception);

                // A null code, or a code of 1 or less, cannot be told apart from the generic
                // failure. So these cases are reported and leave result at -1.
                if (resultCode != null && resultCode.Value > 1)
                {
                    result = 0 - resultCode.Value;
                }
                else
                {
                    ValvivexContainer.FailException(exception, "AlcatrazLogin");
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazLogin|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, result));

            return result;
        }

        /// <summary>
        /// Works like AlcatrazGenerate, but calls inner.AlcatrazResetPassword. Returns 1 on success
        /// or -1 after a reported failure, with no rethrow.
        /// </summary>
        public int AlcatrazResetPassword(string password, IStream alcatrazOutputDoc)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexGenerate.AlcatrazResetPassword|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, alcatrazOutputDoc));
            int result = 0;

            try
            {
                string outputDataHandle;
                string alcatrazData;

                inner.AlcatrazResetPassword(password, out outputDataHandle, out alcatrazData);
                raldezo.Alcatraz.AlcatrazServiceHelper.SaveAlcatrazDocument(alcatrazOutputDoc, outputDataHandle, alcatrazData);

                result = 1;
            }
            catch (Exception exception)
            {
                result = -1;
                ValvivexContainer.FailException(exception, "Generate");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexGenerate.AlcatrazResetPassword|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), password == null, alcatrazOutputDoc, result));
            return result;
        }

        /// <summary>
        /// Returns 1 when inner saves the credential, or 0 after reporting an exception. The trace
        /// records the login name but only whether a password was given.
        /// </summary>
        public int AlcatrazSaveCredential(int hwnd, string target, string loginName, string password)
        {
            int result = -1;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.AlcatrazSaveCredential|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target, loginName, password != null));

            try
            {
                inner.AlcatrazSaveCredential(hwnd, target, loginName, password);

                result = 1;
            }
            catch (Exception exception)
            {
                result = 0;
                ValvivexContainer.FailException(exception, "AlcatrazSaveCredential");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.AlcatrazSaveCredential|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, target, loginName, password != null));
            return result;
        }

        /// <summary>
        /// Loads the input document, then saves the credential through inner together with the user
        /// ids and alcatrazPassword. Returns 1 on success or -1 after a reported exception.
        /// </summary>
        public int AlcatrazSaveCredentialUser(int hwnd, IStream alcatrazInputDoc, string userId, string authUserId, string alcatrazPassword, string target, string loginName, string password)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexGenerate.AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, userId, authUserId, alcatrazPassword != null, target, loginName, password != null));
            int result = 0;

            try
            {
                string alcatrazData;
                string alcatrazSignature;

                raldezo.Alcatraz.AlcatrazServiceHelper.LoadAlcatrazDocument(alcatrazInputDoc, out alcatrazData, out alcatrazSignature);

                inner.AlcatrazSaveCredentialUser(hwnd, alcatrazData, alcatrazSignature, alcatrazPassword, userId, authUserId, target, loginName, password);

                result = 1;
            }
            catch (Exception exception)
            {
                result = -1;
                ValvivexContainer.FailException(exception, "Generate");
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexGenerate.AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("s"), hwnd, userId, authUserId, alcatrazPassword != null, target, loginName, password != null));
            return result;
        }

        /// <summary>
        /// Records usage through the recorder created in the constructor. Errors are only logged,
        /// so a usage problem never reaches the COM caller.
        /// </summary>
        public void AppendUsage(string prodName, string date, string name, string expiry, string userName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AppendUsage|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), prodName, date, name, expiry, userName));
            try
            {
                usage.AppendUsage(prodName, date, name, expiry, userName);
            }
            catch (Exception e)
            {
                ValvivexContainer.LogException(e, "AppendUsage");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AppendUsage|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("s"), prodName, date, name, expiry, userName));
        }

        /// <summary>
        /// Parses both texts into enum values and writes one audit entry. A bad value raises an
        /// ArgumentException that lists the accepted names. That exception, like any logging
        /// failure, is reported and not rethrown.
        /// </summary>
        public void AuditEvent(string eventTypeText, string auditEventText, string message)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AuditEvent|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), auditEventText, eventTypeText, message));
            try
            {
                AuditEventlog.EventType eventType;
                // TryParse ignores case here and also accepts numeric text. A number such as "7"
                // parses even if no enum member has that value.
                if (!Enum.TryParse(eventTypeText, true, out eventType))
                {
                    throw new ArgumentException(string.Format("Zadaná hodnota eventTypeText: {0} není platná. Je očekáváno něco z {1}", eventTypeText, string.Join(",", typeof(AuditEventlog.EventType).GetEnumNames())), "eventTypeText");
                }

                Jalralix.AuditEvent auditEvent;
                if (!Enum.TryParse(auditEventText, true, out auditEvent))
                {
                    throw new ArgumentException(string.Format("Zadaná hodnota auditEventText: {0} není platná. Je očekáváno něco z {1}", auditEventText, string.Join(",", typeof(Jalralix.AuditEvent).GetEnumNames())), "auditEventText");
                }

                AuditEventlog.LogJalralixAudit(eventType, auditEvent, message);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "AuditEvent");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AuditEvent|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("s"), auditEventText, eventTypeText, message));
        }

        /// <summary>
        ///     Vytvoří zálohu aplikace a aktuální pracoviště omezené podle parametru backupType, pokud dbidText je prázdný backup
        ///     je sám aktuálním pracovištěm nebo neomezuje kontext.
        ///     Pokud dbidText nepřízdný omezuje export na pracoviště s daným guidem.
        /// </summary>
        /// <param name="targetFile"></param>
        /// <param name="backupType"></param>
        /// <param name="dbidText"></param>
        /// <returns></returns>
        public object Backup(string targetFile, string backupType, string dbidText)
        {
            // A dbidText that is not a GUID (null, empty or malformed) leaves the special id null,
            // which does not limit the backup. The returned wrapper streams the progress texts and
            // carries the backup id.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Backup|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), targetFile, backupType, dbidText));
            ComObservableStringWrap result;
            try
            {
                Guid? backupSpecialDbid = null;
                Guid backupId;
                Guid tmpid;
                // Guid.TryParse returns false for null, so no separate null check is needed.
                if (Guid.TryParse(dbidText, out tmpid))
                {
                    backupSpecialDbid = tmpid;
                }
                // backupId comes back through an out parameter and is formatted as 32 digits with
                // no hyphens. Only the Text of each progress entry is passed to the COM wrapper.
                result = new ComObservableStringWrap(inner.Backup(targetFile, backupType, backupSpecialDbid, out backupId).Select(entry => entry.Text), backupId.ToString("N"));
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Backup");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.Backup|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return result;
        }

        /// <summary>
        /// Forwards the cancellation token to inner. A failure is reported and rethrown.
        /// </summary>
        public void Cancel(object token)
        {
            try
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+raldezo.ComClient.Cancel|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), token));
                inner.Cancel(token);
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+raldezo.ComClient.Cancel|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.AisGetInfoByUrl");
                throw;
            }
        }

        /// <summary>
        /// Re-initializes only when the type or the URL actually changed. Calling it again with the
        /// current values does nothing. hwnd is only traced.
        /// </summary>
        public void ChangeAis(string aisType, string aisUrl, int hwnd)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ChangeAis|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), aisType, aisUrl, hwnd));
            try
            {
                string oldtype = AisType;
                string oldurl = AisUrl;
                // string.Equals here is ordinal and case-sensitive. A URL that differs only in
                // letter case counts as a change.
                if (!string.Equals(oldtype, aisType) || !string.Equals(oldurl, aisUrl))
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|call InitAis|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), oldtype, aisType, oldurl, aisUrl));
                    // InitAis runs first so that ReInitializeModules works against the new AIS. If
                    // InitAis throws, the modules are not re-initialized and the exception is
                    // rethrown.
                    InitAis(aisType, aisUrl);
                    inner.ReInitializeModules();
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "ChangeAis");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ChangeAis|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), aisType, aisUrl, hwnd));
        }

        /// <summary>
        /// Creates a module by its lowercased name. For "DENTIST" an exception is rethrown. For any
        /// other AIS it is reported, and null is returned. hwnd is only traced.
        /// </summary>
        public Object CreateModule(string module, int hwnd = 0)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.CreateModule|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), module, hwnd));
            Object o = null;
            try
            {
                // Lowercasing makes the lookup case-insensitive for callers: "Agenda" and "agenda"
                // ask inner for the same module. A null module name throws here and is handled by
                // the catch.
                o = inner.CreateModule(module.ToLowerInvariant());
            }
            catch (Exception e)
            {
                if (this.AisType == "DENTIST")
                {
                    throw;
                }
                else
                {
                    ValvivexContainer.FailException(e, "raldezo.ComClient.CreateModule");
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.CreateModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), o != null));
            return o;
        }

        /// <summary>
        /// Looks up the assembly and type name for moduleName, loads the assembly, creates an
        /// instance and initializes it. Any failure is reported and yields null instead of an
        /// exception.
        /// </summary>
        public Object CreateNetModule(string moduleName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.CreateNetModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName));
            Object o = null;
            try
            {
                string assemblyName = ModuleInitializer.GetAssemblyName(moduleName);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|assemblyname|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), assemblyName));
                string starterType = ModuleInitializer.GetTypeName(moduleName);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|starterType|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), starterType));

                Assembly assembly = Assembly.Load(assemblyName);
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|assembly|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), assembly));
                // Assembly.CreateInstance returns null when the type name is not found. In that
                // case no initialization runs and null is returned without a report.
                o = assembly.CreateInstance(starterType);
                if (o != null)
                {
                    // InitializeModule catches its own errors. A module whose initialization
                    // failed is still returned to the caller.
                    InitializeModule(moduleName, o);
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|initialiyed|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.CreateNetModule");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.CreateNetModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), o));
            return o;
        }

        /// <summary>
        /// Requests a token with fromCache set to true. RequestToken handles its own errors. A null
        /// xmlIdent throws ArgumentNullException from StringReader before any handler, and that
        /// exception reaches the caller.
        /// </summary>
        public int DejTokenStr(string xmlIdent, out string tokenInfo)
        {
            int result = -1;

            using (var xml = XmlReader.Create(new StringReader(xmlIdent)))
            {
                result = this.RequestToken(xml, true, out tokenInfo);
            }

            return result;
        }

        /// <summary>
        /// Requests a token with fromCache true and loads the XML text into tokenInfo.
        /// Non-"DENTIST" errors are reported. "DENTIST" errors are only traced and swallowed. On
        /// error the result stays -1 unless RequestToken had already returned.
        /// </summary>
        public int DejTokenXml(IStream xmlIdent, IStream tokenInfo)
        {
            string data = null;
            int result = -1;

            try
            {
                using (var xml = XmlReader.Create(new StreamAdaptor(xmlIdent)))
                {
                    result = this.RequestToken(xml, true, out data);
                }

                if (!string.IsNullOrEmpty(data))
                {
                    // UTF-8 without a byte order mark. The bytes passed to load begin with the XML
                    // itself, not with a BOM.
                    var encoding = new UTF8Encoding(false);

                    var bytes = encoding.GetBytes(data);

                    // The call is late-bound, so the object behind tokenInfo must have a load
                    // method that takes a byte array, as a DOMDocument has. Any other IStream
                    // fails here and goes to the catch.
                    tokenInfo.GetType().InvokeMember("load", BindingFlags.InvokeMethod, null, tokenInfo, new object[] { bytes });
                }
            }
            catch (Exception e)
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|*DejTokenXml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e.Message));
                // Unlike VyzadejTokenXml, the "DENTIST" case is not rethrown here. It is only
                // traced, and the method returns result.
                if (inner.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, "DejTokenXml: '" + e.Message + "'");
                }
            }

            return result;
        }

        /// <summary>
        /// Releases the usage recorder, the ComWsClient and the local HTTP server. inner is left
        /// alone.
        /// </summary>
        public void Dispose()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
            // usage is nulled after disposal, so a second Dispose skips it. comWsClient and
            // medevioHttpServer are not nulled and would be disposed again.
            if (this.usage != null)
            {
                this.usage.Dispose();
                this.usage = null;
            }

            this.comWsClient.Dispose();

            if (this.medevioHttpServer != null)
            {
                this.medevioHttpServer.Dispose();
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Dispose|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
        }

        /// <summary>
        /// Parses the request XML, runs TransformImages on it, and posts the result to the server.
        /// The response body is stored in outputFileName. Errors are reported and rethrown.
        /// </summary>
        public void DownloadFileByPostedStream(int hwnd, string relativeUrl, string outputFileName, IStream rqData)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.DownloadFileByStream|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), relativeUrl, outputFileName));
            try
            {
                byte[] data;

                using (var rqStream = new StreamAdaptor(rqData))
                using (var memoryStream = new MemoryStream())
                {
                    // A null XmlResolver stops the document from fetching external DTDs or
                    // entities while it loads.
                    var doc = new XmlDocument {XmlResolver = null};
                    doc.Load(rqStream);
                    // The document is changed in place before it is saved, so the posted bytes
                    // contain the transformed image content.
                    TransformToolbox.TransformImages(doc);
                    doc.Save(memoryStream);
                    memoryStream.Flush();
                    data = memoryStream.ToArray();
                }
                 // The bytes are captured before both streams are disposed. The upload itself
                 // happens outside the using block.
                 this.DownloadFileByPostedStreamInternal(hwnd, relativeUrl, outputFileName, data);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.DownloadFileByStream");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.DownloadFileByStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Forwards directly to DownloadFileByXslTransPostedStream with the same arguments.
        /// </summary>
        public void DownloadFileByXslPostedStream(int hwnd, string relativeUrl, string outputFileName, IStream rqData, IStream xslStream)
        {
            this.DownloadFileByXslTransPostedStream(hwnd, relativeUrl, outputFileName, rqData, xslStream);
        }

        /// <summary>
        /// Compiles the XSL from xslData and applies it to the request XML after TransformImages.
        /// The transformed bytes are posted, and the response is saved to outputFileName. Any
        /// failure is reported and rethrown.
        /// </summary>
        public void DownloadFileByXslTransPostedStream(int hwnd, string relativeUrl, string outputFileName, IStream rqData, IStream xslData)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.DownloadFileByXslTransPostedStream|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), relativeUrl, outputFileName));
            try
            {
                var xslCompTrans = new XslCompiledTransform();

                byte[] data;

                using (var xslStream = new StreamAdaptor(xslData))
                using (var xslMemoryStream = new MemoryStream())
                {
                    // The stylesheet is copied into memory so it can be traced as text and then
                    // read again. The COM stream is consumed only once.
                    StreamToolbox.CopyStream(xslStream, xslMemoryStream);
                    try
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|xsl|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), Encoding.UTF8.GetString(xslMemoryStream.ToArray())));
                    }
                    catch
                    {
                    }
                    // The copy leaves the position at the end. Without rewinding, the reader would
                    // see an empty stream and loading the stylesheet would fail.
                    xslMemoryStream.Seek(0, SeekOrigin.Begin);

                    // Ignoring DTDs and clearing the resolver keeps the stylesheet load from
                    // resolving external definitions.
                    using (var xmlReader = XmlReader.Create(xslMemoryStream, new XmlReaderSettings {DtdProcessing = DtdProcessing.Ignore, XmlResolver = null}))
                    {
                        xslCompTrans.Load(xmlReader);
                    }
                }

                using (var rqStream = new StreamAdaptor(rqData))
                {
                    var doc = new XmlDocument {XmlResolver = null};
                    doc.Load(rqStream);
                    TransformToolbox.TransformImages(doc);

                    using (var dataStream = new MemoryStream())
                    {
                        // The transform output, not the input document, becomes the posted data.
                        // An empty XsltArgumentList means the stylesheet receives no parameters.
                        xslCompTrans.Transform(doc, new XsltArgumentList(), dataStream);
                        dataStream.Flush();
                        try
                        {
                            // This traces the input document after TransformImages, not the
                            // transformed output. Any failure while tracing is ignored.
                            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|data|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), doc.OuterXml));
                        }
                        catch
                        {
                        }
                        data = dataStream.ToArray();
                    }
                }

                this.DownloadFileByPostedStreamInternal(hwnd, relativeUrl, outputFileName, data);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.DownloadFileByXslTransPostedStream");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.DownloadFileByXslTransPostedStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }


        /// <summary>
        /// COM-facing form of GetAisList. It returns the Source text of the list from the overload
        /// below. hwnd is accepted but not used.
        /// </summary>
        public string GetAisList(int hwnd)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+GetAisList|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));

            string ret = GetAisList().Source;

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-GetAisList|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), ret));

            return ret;
        }

        /// <summary>
        /// Hidden from COM because it returns the .NET AisList type. .NET callers and the hwnd
        /// overload use it.
        /// </summary>
        [ComVisible(false)]
        public AisList GetAisList()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+GetAisList|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));

            AisList ret = inner.GetAisList();

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-GetAisList|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), ret));
            return ret;
        }

        /// <summary>
        /// Blocks until the services report their status, with hwnd as the parent window, and only
        /// then asks inner for the URL. Exceptions are neither caught nor reported.
        /// </summary>
        public string GetAisUrl(int hwnd)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AisUrl|{1}", ssIntf.DisplayName, DateTime.Now.ToString("s")));
            this.cgmserverServices.WaitServicesStatus(hwnd);
            string ret = inner.GetAisUrl();
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AisUrl|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), ret));
            return ret;
        }

        /// <summary>
        /// Waits for the services and returns their directory. Any failure is only logged and
        /// returns an empty string, so callers cannot tell "no directory" from an error.
        /// </summary>
        public string GetCgmserverDir(int hwnd)
        {
            string r = string.Empty;

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverDir+|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd));
            try
            {
                this.cgmserverServices.WaitServicesStatus(hwnd);
                r = inner.GetCgmserverDir();
            }
            catch (Exception e)
            {
                ValvivexContainer.LogException(e, String.Format("Fail GetCgmserverDir par:{0}", hwnd));
                r = string.Empty;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverDir-|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), r));
            return r;
        }

        /// <summary>
        /// Both module requirements are passed to inner unchanged, and null means no requirement.
        /// Failures are only logged and give an empty string, as in GetCgmserverDir.
        /// </summary>
        public string GetCgmserverUrl(int hwnd, string requiredServerModuleProductCode = null, string requiredServerModuleMinVersion = null)
        {
            string r = string.Empty;

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl+|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), requiredServerModuleProductCode, requiredServerModuleMinVersion));
            try
            {
                this.cgmserverServices.WaitServicesStatus(hwnd);
                r = inner.GetCgmserverUrl(requiredServerModuleProductCode, requiredServerModuleMinVersion);
            }
            catch (Exception e)
            {
                ValvivexContainer.LogException(e, String.Format("Fail cgmserverurl par:{0},{1}", requiredServerModuleProductCode, requiredServerModuleMinVersion));
                r = string.Empty;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl-|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), r));
            return r;
        }

        /// <summary>
        /// Returns one observable stream of open-patient events for COM. It comes from the
        /// ComWsClient alone, or merged with the local HTTP server's stream when that server
        /// exists.
        /// </summary>
        [ComVisible(true)]
        public object GetG2OpenPatientObs()
        {
            IObservable<string> merged;
            if (this.medevioHttpServer != null)
            {
                // Observable.Merge sends the items of both sources on as they arrive, so a
                // subscriber receives requests from either channel.
                merged = Observable.Merge(this.comWsClient.GetG2OpenPatientObs(), this.medevioHttpServer.GetG2OpenPatientObs());
            }
            else
            {
                merged = this.comWsClient.GetG2OpenPatientObs();
            }
            return new ComObservableStringWrap2(merged, "G2CreatePatientDataRequestObserver");
        }

        /// <summary>
        /// Forwards the server name and port to inner. A failure is reported and rethrown.
        /// </summary>
        public void Init(string serverName, string serverPort)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Init|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), serverName, serverPort));
            try
            {
                inner.Init(serverName, serverPort);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Init");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.Init|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Hidden from COM because it takes the .NET IInitStruct. It wraps inner's observable
        /// together with a fresh id.
        /// </summary>
        [ComVisible(false)]
        public object Init2(IInitStruct initStruct)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Init2|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ComObservableXmlWrap replacementResult;
            try
            {
                // The id is a new random Guid in "N" form, so every call gets its own wrapper id.
                replacementResult = new ComObservableXmlWrap(inner.Init2(initStruct), Guid.NewGuid().ToString("N"));
            }
            catch (Exception e)
            {
                // The null-conditional operator makes a null initStruct give null, which is not
                // "DENTIST", so that failure is reported before it is rethrown.
                if (initStruct?.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, "raldezo.ComClient.Init2Xml");
                }
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.Init2|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return replacementResult;
        }

        /// <summary>
        /// Wraps the COM stream and passes it on. The adaptor stays open until Init2XmlAsStream
        /// returns and is then disposed.
        /// </summary>
        public object Init2Xml(IStream initXml)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Init2Xml|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            try
            {
                using (var stream = new StreamAdaptor(initXml))
                {
                    // Returning from inside the using block skips the exit trace line. Only the
                    // entry is traced on success.
                    return Init2XmlAsStream(stream);
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Init2Xml");
                throw;
            }
        }

        /// <summary>
        /// Parses the stream into an XmlDocument and passes its root element to inner.Init2Xml. The
        /// observable is wrapped with a fresh id. Failures are reported and rethrown.
        /// </summary>
        public object Init2XmlAsStream(Stream initXml)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Init2XmlAsStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ComObservableXmlWrap replacementResult;
            try
            {
                // External resolution is off. A stream that is empty or not well-formed throws
                // XmlException here, before inner is called.
                var doc = new XmlDocument {XmlResolver = null};
                doc.Load(initXml);

                replacementResult = new ComObservableXmlWrap(inner.Init2Xml(doc.DocumentElement), Guid.NewGuid().ToString("N"));
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Init2XmlAsStream");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.Init2XmlAsStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return replacementResult;
        }

        /// <summary>
        /// Forwards to inner. ChangeAis calls this only when the type or URL changed, and its own
        /// catch then reports the exception again.
        /// </summary>
        public void InitAis(string aisType, string aisUrl)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.InitAis|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), aisType, aisUrl));
            try
            {
                inner.InitAis(aisType, aisUrl);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Init");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.InitAis|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Initializes an already created module through inner. Failures are reported but never
        /// rethrown, so callers continue with a module that may not be initialized.
        /// </summary>
        public void InitializeModule(string moduleName, Object o)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.InitializeModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), moduleName));
            try
            {
                inner.InitializeModule(moduleName, o);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.InitializeModule");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.InitializeModule|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Returns true when the AIS is reachable and, if a product code is given, the manifest
        /// lists that product with a version at or above the minimum. Lookup exceptions are
        /// reported and rethrown.
        /// </summary>
        public bool IsServerModuleAvailable(string requiredServerModuleProductCode, string requiredServerModuleMinVersion)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+IsServerModuleAvailable|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), requiredServerModuleProductCode, requiredServerModuleMinVersion));
            bool result = false;
            try
            {
                XmlElement aisManifest;
                string serverName;
                string serverPort;
                Guid aisDbId;
                // This calls inner directly, without waiting for the services as
                // AisGetInfoByUrlXml does. A false result here gives false.
                if (inner.AisGetInfoByUrl(out aisManifest, out serverName, out serverPort, out aisDbId))
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|AisGetInfoByUrl succeeded|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), aisManifest, serverName, serverPort, aisDbId));
                    // A blank product code means only reachability is checked. The manifest and
                    // version are not looked at.
                    if (String.IsNullOrWhiteSpace(requiredServerModuleProductCode))
                    {
                        result = true;
                    }
                    else
                    {
                        if (aisManifest != null)
                        {
                            // The path is relative to the manifest element. It picks the pv
                            // attribute of the s child of the deploy/product element whose
                            // productCode matches exactly, including case.
                            string xpath = "deploy/product[@productCode='" + requiredServerModuleProductCode + "']/s/@pv";

                            XmlAttribute n = aisManifest.SelectSingleNode(xpath) as XmlAttribute;
                            if (n != null)
                            {
                                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl|foundproduct|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

                                if (String.IsNullOrWhiteSpace(requiredServerModuleMinVersion))
                                {
                                    result = true;
                                }
                                else
                                {
                                    Version v1;
                                    Version v2;
                                    // Both strings must parse as Version. For example, "2.5.x"
                                    // fails to parse, and the result stays false without an error.
                                    if (Version.TryParse(n.Value, out v1) && Version.TryParse(requiredServerModuleMinVersion, out v2))
                                    {
                                        Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|ComDatabaseClient.GetCgmserverUrl|versions|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), v1, v2));

                                        // Version comparison goes by component. For example, 2.5.1
                                        // against 2.5 gives a positive value, so it passes, while
                                        // 2.4.9 against 2.5 fails. Equal versions pass.
                                        if (v1.CompareTo(v2) >= 0)
                                        {
                                            result = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.AisBackupGetManifest");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+IsServerModuleAvailable|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), requiredServerModuleProductCode, requiredServerModuleMinVersion, result));
            return result;
        }

        /// <summary>
        /// Reads the manifest from the archive through inner and saves it into the caller's stream.
        /// A DOMDocument target is filled through its load method. Failures are reported and
        /// rethrown.
        /// </summary>
        public void LoadManifestFromArchive(string archiveFilePath, IStream manifest)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.LoadManifestFromArchive|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), archiveFilePath));

            try
            {
                XmlDocument xManifest = inner.LoadManifestFromArchive(archiveFilePath);

                Stream stream;
                var redirect = false;

                var domDoc = manifest as NETMSXML2.DOMDocument;
                if (domDoc != null)
                {
                    // pokud se jedna o DOMDocument (ma metodu load) tak neumi stream a musi se nacitat pres byte[]
                    stream = new MemoryStream();
                    redirect = true;
                }
                else
                {
                    stream = new StreamAdaptor(manifest);
                }

                using (stream)
                {
                    // XmlDocument.Save writes the whole document, including any XML declaration,
                    // without the indenting applied in AisBackupGetManifest.
                    xManifest.Save(stream);
                    stream.Flush();

                    if (redirect)
                    {
                        var bytes = ((MemoryStream) stream).ToArray();
                        if (!domDoc.load(bytes))
                        {
                            throw new COMException("Nepodařilo se načíst XML.");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.LoadManifestFromArchive");
                throw;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.LoadManifestFromArchive|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Forwards the user id to inner. Failures are reported but not rethrown, so the caller
        /// gets no sign that login failed.
        /// </summary>
        public void Login(string userId)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ComValvivexLogin.Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), userId));
            try
            {
                inner.Login(userId);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "Login");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ComValvivexLogin.Login|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("s"), userId));
        }

        /// <summary>
        /// Passes the input XML to inner and returns its code and the output as text. NccException
        /// codes and their XML become the result. Any other exception is converted through
        /// NccException.Loguj when possible and rethrown otherwise.
        /// </summary>
        public int NccCustomerDataStr(string strInput, out string strOutput)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+NccCustomerDataStr|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), strInput));
            int retVal = 0;
            XmlDocument inputXML = new XmlDocument(){XmlResolver = null};
            XmlDocument outputXML = null;
            strOutput = "";

            try
            {
                inputXML.LoadXml(strInput);

                // outputXML is passed by reference. If inner assigns it and then throws, the catch
                // blocks below still see that document and prefer it to the exception's XML.
                retVal = inner.NccCustomerData(inputXML, out outputXML);
                if (outputXML != null)
                {
                    strOutput = outputXML.OuterXml;
                }
            }
            catch (NCC.NccException ex)
            {
                // The error code comes from the exception. The XML returned is inner's partial
                // output when there is any, otherwise the exception's own XML form.
                retVal = ex.ErrorCode;
                if (outputXML == null)
                {
                    strOutput = ex.ToXml().OuterXml;
                }
                else
                {
                    strOutput = outputXML.OuterXml;
                }
            }
            catch (Exception ex)
            {
                // Loguj logs the exception and returns an exception object. Only when that object
                // is an NccException is the failure turned into a code. A malformed strInput takes
                // this path, with outputXML still null.
                NCC.NccException nce = NCC.NccException.Loguj(ex, "NccCustomerData", new StackTrace(true)) as NCC.NccException;
                if (nce != null)
                {
                    retVal = nce.ErrorCode;
                    if (outputXML == null)
                    {
                        strOutput = nce.ToXml().OuterXml;
                    }
                    else
                    {
                        strOutput = outputXML.OuterXml;
                    }
                }
                else
                {
                    throw;
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-NccCustomerDataStr|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
            return retVal;
        }

        /// <summary>
        /// Same flow as NccCustomerDataStr, but the input is read from an IStream and the output
        /// document is loaded into xmlOutput through XmlToIStream.
        /// </summary>
        public int NccCustomerDataXml(IStream xmlInput, IStream xmlOutput)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+NccCustomerData|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            int retVal;
            XmlDocument inputXML = new XmlDocument(){XmlResolver = null};
            XmlDocument outputXML = null;

            try
            {
                inputXML.Load(new StreamAdaptor(xmlInput));
                
                retVal = inner.NccCustomerData(inputXML, out outputXML);
                // On the success path a failure while writing the output is rethrown. It then
                // lands in the general catch below and becomes an error code if Loguj yields an
                // NccException.
                XmlToIStream(outputXML, xmlOutput, true);
            }
            catch (NCC.NccException ex)
            {
                retVal = ex.ErrorCode;
                if (outputXML != null)
                {
                    // In the error paths write failures are only logged, so the return value keeps
                    // the original error code.
                    XmlToIStream(outputXML, xmlOutput);
                }
                else
                {
                    XmlToIStream(ex.ToXml(), xmlOutput);
                }
            }
            catch (Exception ex)
            {
                NCC.NccException nce = NCC.NccException.Loguj(ex, "NccCustomerData", new StackTrace(true)) as NCC.NccException;
                if (nce != null)
                {
                    retVal = nce.ErrorCode;
                    if (outputXML != null)
                    {
                        XmlToIStream(outputXML, xmlOutput);
                    }
                    else
                    {
                        XmlToIStream(nce.ToXml(), xmlOutput);
                    }
                }
                else
                {
                    throw;
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-NccCustomerData|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), retVal));
            return retVal;
        }

        /// <summary>
        /// Returns inner's root directory. Any failure gives an empty string. The exception is
        /// written with an unconditional Trace.WriteLine, so it is logged even when the switch is
        /// off.
        /// </summary>
        public string ResolveValvivexServerRootDir()
        {
            string result=null;
            try
            {
                result = inner.ResolveValvivexServerRootDir();
            }
            catch (Exception e)
            {
                Trace.WriteLine(String.Format("Exception {0}",e.ToString()));
                result = String.Empty;
            }

            return result;
        }

        /// <summary>
        /// Returns inner's result. Exceptions are reported and rethrown, so false means inner
        /// returned false, not that an error occurred.
        /// </summary>
        public bool RestartServices(int hwnd)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+RestartServices|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd));
            bool result = false;
            try
            {
                result = inner.RestartServices(hwnd);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "RestartServices");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-RestartServices|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, result));

            return result;
        }

        /// <summary>
        /// Same handling as RestartServices. The exit trace line reuses the RestartServices label.
        /// </summary>
        public bool RestartSubservices(int hwnd)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+RestartSubservices|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd));
            bool result = false;
            try
            {
                result = inner.RestartSubservices(hwnd);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "RestartSubservices");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-RestartServices|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, result));
            return result;
        }

        /// <summary>
        /// Same flow as Backup: a dbidText that is not a GUID gives a null special id, and progress
        /// texts are wrapped with the restore id in "N" form. g2ServerLocation is passed on
        /// unchanged.
        /// </summary>
        public object Restore(string sourceFile, string restoreType, string dbidText, String g2ServerLocation)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.Restore|{1}|{2}|{3}|{4}|{5}", ssIntf.DisplayName, DateTime.Now.ToString("o"), sourceFile, restoreType, dbidText, g2ServerLocation));
            ComObservableStringWrap result;
            try
            {
                Guid? restoreSpecialDbid = null;
                Guid tmpid;
                if (Guid.TryParse(dbidText, out tmpid))
                {
                    restoreSpecialDbid = tmpid;
                }
                Guid restoreId;
                result = new ComObservableStringWrap(inner.Restore(sourceFile, restoreType, restoreSpecialDbid, g2ServerLocation, out restoreId).Select(entry => entry.Text), restoreId.ToString("N"));
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Restore");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.Restore|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            return result;
        }

        /// <summary>
        /// Produkce Emailu ze zadaného Xml.
        /// </summary>
        /// <param name="xmlInput"></param>
        /// <returns>0 - vse OK, 1 - nastala chyba pri zpracovani XML, 2 - nastala chyba pri volání odesílače poít, 5 - Emailové odesílání není povoleno a email nebyl poslán</returns>
        public int SendEmailStr(string xmlInput)
        {
            // The factory gets the parsed XML and inner's raw client, and Send provides the status
            // code. The factory is disposed whether Send succeeds or throws.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.SendEmailStr|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            // -1 is not among the documented codes. A caller sees it only when the factory or Send
            // threw and the error was reported, not rethrown.
            var result = -1;
            try
            {
                using (var f = new SendEmail.SendEmailFactory(new Xml(xmlInput), this.inner.clientRaw))
                {
                    result = f.Send();
                }
            }
            catch (Exception e)
            {
                // "DENTIST" rethrows. Every other AIS reports the error and continues to return
                // -1.
                if (AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, "ComStarter.SendEmail");
                }
                else
                {
                    throw e;
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.SendEmailStr|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));

            return result;
        }

        /// <summary>
        /// Produkce Emailu ze zadaného Xml.
        /// </summary>
        /// <param name="xmlInput"></param>
        /// <returns>0 - vse OK, 1 - nastala chyba pri zpracovani XML, 2 - nastala chyba pri volání odesílače poít, 5 - Emailové odesílání není povoleno a email nebyl poslán</returns>
        public int SendEmailXml(IStream xmlInput)
        {
            // Same flow as SendEmailStr, with the XML read from a COM stream. It returns -1 after
            // a reported exception, or rethrows for "DENTIST".
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.SendEmailXml|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            var result = -1;
            try
            {
                using (var f = new SendEmail.SendEmailFactory(new Xml(xmlInput), this.inner.clientRaw))
                {
                    result = f.Send();
                }
            }
            catch (Exception e)
            {
                if (AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, "ComStarter.SendEmail");
                }
                else
                {
                    throw e;
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.SendEmailXml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));

            return result;
        }

        /// <summary>
        /// The exception filter runs before the stack unwinds. For "DENTIST" it is false, so the
        /// exception goes to the caller unreported and the exit trace line is skipped.
        /// </summary>
        public void SetLicence(IStream licenceXml)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.SetLicence|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            try
            {
                // The adaptor is not disposed here. Its lifetime is left to the GC and to inner.
                inner.SetLicence(new StreamAdaptor(licenceXml));
            }
            catch (Exception e) when (AisType != "DENTIST")
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.SetLicence");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.SetLicence|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Same as SetLicence for a caller that already has a .NET stream. The same "DENTIST"
        /// filter decides between reporting and propagation.
        /// </summary>
        public void SetLicenceAsStream(Stream licenceXml)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.SetLicenceAsStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            try
            {
                inner.SetLicence(licenceXml);
            }
            catch (Exception e) when (AisType != "DENTIST")
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.SetLicenceAsStream");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.SetLicenceAsStream|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Optionally re-initializes from initXml, waits for the services, then updates every
        /// module. Failures are reported and swallowed. They carry the Init2Xml label, whichever
        /// step failed.
        /// </summary>
        public void UpdateAllModules(int hwnd = 0, string uilevel = null, IStream initXml = null)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.UpdateAllModules|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, uilevel));
            // all is always true here, so this entry point never asks inner for a partial update.
            var all = true;
            try
            {
                if (initXml != null)
                {
                    // The observable returned by Init2Xml is dropped. Only its side effect on
                    // inner matters before the update runs.
                    Init2Xml(initXml);
                }
                this.cgmserverServices.WaitServicesStatus(hwnd);
                inner.UpdateAllModules(all, hwnd, uilevel);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.Init2Xml");
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.UpdateAllModules|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Like CreateModule, but may re-initialize from initXml and waits for the services before
        /// the update-and-create call. "DENTIST" rethrows. Other AIS types get a report and a null
        /// result.
        /// </summary>
        public object UpdateAndCreateModule(string module, int hwnd = 0, string uilevel = null, IStream initXml = null)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+raldezo.ComClient.UpdateAndCreateModule|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), module, hwnd, uilevel));
            Object o = null;
            try
            {
                if (initXml != null)
                {
                    Init2Xml(initXml);
                }
                this.cgmserverServices.WaitServicesStatus(hwnd);
                o = inner.UpdateAndCreateModule(module.ToLowerInvariant(), hwnd, uilevel);
            }
            catch (Exception e)
            {
                if (this.AisType == "DENTIST")
                {
                    throw;
                }
                else
                {
                    ValvivexContainer.FailException(e, "raldezo.ComClient.UpdateAndCreateModule");
                }
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-raldezo.ComClient.UpdateAndCreateModule|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), o != null));
            return o;
        }

        /// <summary>
        /// Validace tokenu.
        /// </summary>
        /// <param name="token">Token k validaci.</param>
        /// <param name="productionServer">true = produkcni server, false = testovaci server</param>
        /// <returns>Navratove kody: 1 - OK, 2 - Token vypsan na jiny pocet barkodu a typ, 3 - validace spatnym certifikatem, 4 - Token je na zakazanem serveru, 5 - vadny token, 6 - chyba validace, jina chyba</returns>
        public int ValidujToken(string token, bool productionServer = true)
        {
            // Validates the token through a TokenService built on inner's raw client. Any
            // exception, including one from the service's constructor or Dispose, returns 6
            // without reporting.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+ValidujToken|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            var result = 0;
            
            try
            {
                using (var f = new Tokeny.TokenService(this.inner.clientRaw))
                {
                    // The enum result is cast to int. The numbers the COM caller receives are the
                    // enum's underlying values.
                    result = (int)f.Validate(token, productionServer);
                }
            }
            catch
            {
                Trace.WriteLine(String.Format("[{0}]|*ValidujToken|{1}|{3}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), token, productionServer));
                // This catch writes an unconditional trace line in which productionServer appears
                // before the token, because {3} comes before {2} in the format.
                return 6;
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ValidujToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), result));

            return result;
        }

        /// <summary>
        /// Requests a token with fromCache false. For non-"DENTIST" failures it returns -1 and
        /// "&lt;data&gt;&lt;/data&gt;". For "DENTIST" it rethrows.
        /// </summary>
        public int VyzadejTokenStr(string xmlIdent, out string tokenInfo)
        {
            int result = -1;

            try
            {
                using (var xml = XmlReader.Create(new StringReader(xmlIdent)))
                {
                    result = this.RequestToken(xml, false, out tokenInfo);
                }
            }
            catch (Exception e)
            {
                if (inner.AisType != "DENTIST")
                {
                    // The out parameter must be assigned on every path that returns normally. An
                    // exception from XmlReader.Create happens before RequestToken can set it, so a
                    // placeholder is written here.
                    tokenInfo = "<data></data>";
                    ValvivexContainer.FailException(e, "VyzadejTokenStr: '" + e.Message + "'");
                }
                else
                {
                    Trace.WriteLine(String.Format("[{0}]|*VyzadejTokenStr|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e.Message));
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Like DejTokenXml, but with fromCache false. Here the "DENTIST" case rethrows, while
        /// other AIS types get a report and the current result.
        /// </summary>
        public int VyzadejTokenXml(IStream xmlIdent, IStream tokenInfo)
        {
            string data = null;
            int result = -1;

            try
            {
                using (var xml = XmlReader.Create(new StreamAdaptor(xmlIdent)))
                {
                    result = this.RequestToken(xml, false, out data);
                }

                if (!string.IsNullOrEmpty(data))
                {
                    var encoding = new UTF8Encoding(false);

                    var bytes = encoding.GetBytes(data);

                    tokenInfo.GetType().InvokeMember("load", BindingFlags.InvokeMethod, null, tokenInfo, new object[] { bytes });
                }
            }
            catch (Exception e)
            {
                // When RequestToken returned normally and the failure came from load, result keeps
                // RequestToken's value. Otherwise it stays -1.
                if (inner.AisType != "DENTIST")
                {
                    ValvivexContainer.FailException(e, "VyzadejTokenXml: '" + e.Message + "'");
                }
                else
                {
                    Trace.WriteLine(String.Format("[{0}]|*VyzadejTokenXml|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e.Message));
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Do nekonecna ceka na nabehnuti cgmserver. Pri nastaveni viewportu jako parent vraci false v pripade ze je okno zavreno.
        /// </summary>
        /// <param name="parentHwnd"></param>
        /// <param name="miliseconds">Number of miliseconds to wait before action or int.MaxValue for wait to infinity</param>
        /// <returns></returns>
        public string WaitServicesStatus(int parentHwnd, string miliseconds)
        {
            // Waits through cgmserverServices with a timeout given as text, and returns the
            // service status string. Parsing or waiting errors are reported and rethrown.
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+WaitServicesStatus|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            string replacementResult = String.Empty;
            try
            {
                // Convert.ToInt32 with a null string returns 0. Non-numeric text such as "5s"
                // throws FormatException. Parsing is culture-invariant.
                var interval = Convert.ToInt32(miliseconds, CultureInfo.InvariantCulture);
                replacementResult = this.cgmserverServices.WaitServicesStatus(parentHwnd, interval);
            }
            catch (Exception e)
            {
                ValvivexContainer.FailException(e, "raldezo.ComClient.AisBackupGetManifest");
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-WaitServicesStatus|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), replacementResult));
            return replacementResult;
        }

        /// <summary>
        /// Resolves relativeUrl against the server URL and posts data on a background task. Writes
        /// the response body to outputFileName while InProgressForm is shown for hwnd, then waits
        /// for the task.
        /// </summary>
        private void DownloadFileByPostedStreamInternal(int hwnd, string relativeUrl, string outputFileName, byte[] data)
        {
            var baseUri = new Uri(this.ValvivexServerUrl, UriKind.Absolute);
            // Uri resolution follows the base's trailing slash. With a base ending in ".../app/",
            // "api/x" gives ".../app/api/x". With ".../app" it gives ".../api/x". A relative URL
            // that begins with "/" replaces the whole path.
            var restUrl = new Uri(baseUri, relativeUrl).AbsoluteUri;
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("restUrl|{0}", restUrl));

            try
            {
                // The payload is traced as UTF-8 text only when the switch is on. A decoding or
                // tracing error is ignored.
                var ss = Encoding.UTF8.GetString(data);
                Trace.WriteLineIf(ssIntf.Enabled, ss);
            }
            catch
            {
            }

            // The request runs on a thread-pool task. Its exceptions are stored in the task and
            // come out of task.Wait wrapped in an AggregateException.
            var task = Task.Factory.StartNew<object>(() =>
            {
                var request = (HttpWebRequest)WebRequest.Create(restUrl);

                /* Reflect user proxy settings. */
                var proxy = ConfigurationManager.AppSettings["proxy"];
                // The "proxy" app setting chooses between a direct connection and the default
                // proxy. Empty, missing or "0" means no proxy, and any other value means the
                // default proxy.
                if (String.IsNullOrWhiteSpace(proxy) || "0".Equals(proxy))
                {
                    request.Proxy = null;
                }
                else
                {
                    request.Proxy = WebRequest.DefaultWebProxy;
                }
                request.Method = "POST";

                // With null data the POST is sent without writing a request body.
                if (data != null)
                {
                    using (var requestout = request.GetRequestStream())
                    {
                        requestout.Write(data, 0, data.Length);
                    }
                }

                WebResponse response;
                try
                {
                    response = request.GetResponse();
                }
                catch (WebException e)
                {
                    // HTTP error statuses come out as WebException. The server's error body is
                    // read and written with an unconditional trace before the exception is
                    // rethrown.
                    if (e.Response != null)
                    {
                        using (e.Response)
                        using (var s = e.Response.GetResponseStream())
                        if (s != null)
                        {
                            using (var ms = new MemoryStream())
                            {
                                s.CopyTo(ms);
                                var mss = Encoding.UTF8.GetString(ms.ToArray());
                                Trace.WriteLine("ERR MSG");
                                Trace.WriteLine(mss);
                            }
                        }
                    }
                    // Rethrowing keeps the WebException. task.Wait then delivers it wrapped, and
                    // the public callers report and rethrow it.
                    throw;
                }

                using (response)
                {
                    var responseStream = response.GetResponseStream();
                    if (responseStream != null)
                    {
                        // FileMode.Create overwrites an existing file. The file is created only
                        // when the response has a body stream.
                        using (var fs = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite))
                        {
                            StreamToolbox.CopyStream(responseStream, fs);
                        }
                    }
                }
                return null;
            });

            /* Wait for the download to finish. */
            new InProgressForm(task.ToObservable(), hwnd).Dispose();
            // Wait rethrows any fault from the task, so a failed download reaches the caller even
            // after the progress form has closed.
            task.Wait();
        }

        /// <summary>
        /// Builds a TokenFactory on inner's raw client and asks it for a token. fromCache is passed
        /// through unchanged. Non-"DENTIST" errors give -1 after a report, and "DENTIST" errors are
        /// rethrown.
        /// </summary>
        private int RequestToken(XmlReader xmlReader, bool fromCache, out string tokenInfo)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+RequestToken|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            int result = 0;
            // tokenInfo is set to "" before the try so it has a value even when the factory
            // throws.
            tokenInfo = string.Empty;

            try
            {
                using (var t = new Tokeny.TokenFactory(this.inner.clientRaw))
                {
                    result = t.GetToken(xmlReader, fromCache, out tokenInfo);
                }
            }
            catch (Exception e)
            {
                // For non-"DENTIST" callers the error is reported and -1 returned. tokenInfo keeps
                // "" unless GetToken assigned it before throwing.
                if (inner.AisType != "DENTIST")
                {
                    result = -1;
                    ValvivexContainer.FailException(e, "RequestToken: '" + e.Message + "'");
                }
                else
                {
                    Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|*ReqeustToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e.Message));
                    throw;
                }
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-ReqeustToken|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), tokenInfo));
            return result;
        }

        /// <summary>
        /// Serializes xml and hands the bytes to the target's load method, late-bound. A null
        /// document writes nothing. Failures are logged and rethrown only when throwException is
        /// true.
        /// </summary>
        private void XmlToIStream(XmlDocument xml, IStream outputStream, bool throwException = false)
        {
            if (xml != null)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        xml.Save(ms);
                        var data = ms.ToArray();
                        // The target must expose a load method that accepts a byte array, as a
                        // DOMDocument does. A plain IStream without it fails here and goes to the
                        // catch.
                        outputStream.GetType().InvokeMember("load", BindingFlags.InvokeMethod, null, outputStream, new object[] { data });
                    }
                }
                catch (Exception e)
                {
                    Exception fault = NCC.NccException.Loguj(e, "XmlToIStream", new StackTrace(true));
                    // Loguj returns the exception that gets thrown when asked. NccCustomerDataXml
                    // passes true only on its success path.
                    if (throwException)
                    {
                        throw fault;
                    }
                }
            }
        }
    }
}
