/*
 * Sends requests to a remote server through WsConnectFaktory.CallWebServiceValvivexServer. Each
 * public method builds a JSON payload (a protocol record, a filter, an id or an empty object),
 * names the remote operation, and turns the JSON reply into an int, bool, date, string or JObject.
 * Most methods first check ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true) and return
 * their default result without any request when it is false. Behind that gate, StatusCode is set
 * to Created before a request and replaced by the client's status afterwards, so it reflects only
 * the latest call on the instance. Failures are mostly logged and turned into default values,
 * though several methods rethrow CsszException unless ComStarter.AutoShowExceptions is set.
 */
using valvivex.eNeschopenka.Dtos;
using valvivex.eNeschopenka.Helpers;
using valvivex.eNeschopenka.logger;
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex;
using System.Net;
using valvivex.eNeschopenka.Services.SoapServiceClients;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Hidden from COM. An instance holds the request timeout and the status of its latest request,
    /// and each call overwrites that status, so read StatusCode right after the call it belongs to.
    /// </summary>
    [ComVisible(false)]
    [Guid("0A9B893D-F6A3-4682-B184-7C80198CFC58")]
    public class WsServices : IDisposable
    {
        /// <summary>
        /// Trace switch named after the lowercased type name. Its default value "1" turns it on
        /// unless configuration overrides it. It is passed to the logger by the constructor,
        /// Dispose and ZalozProtokol; the other methods log without it.
        /// </summary>
        internal static System.Diagnostics.BooleanSwitch ssIntf = new System.Diagnostics.BooleanSwitch(typeof(WsServices).Name.ToLowerInvariant(), $"Protokoluje rozhraní {typeof(WsServices)}", "1");
        /// <summary>
        /// Timeout passed to most server calls. It defaults to 15000 unless a constructor replaces
        /// it. KeepAlive passes a fixed 2000 instead, DejPodani adds 5000, and the
        /// DejSeznamAsJObject(string, JObject) overload and the notification methods pass none.
        /// </summary>
        private int timeOut { get; set; } = 15000;
        private const HttpStatusCode StatusCodeStart = HttpStatusCode.Created;
        /// <summary>
        /// Starts as Unauthorized until the first request. It becomes Created just before a
        /// request, then takes the client's status, and in most catch blocks it is set to
        /// BadRequest.
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; } = HttpStatusCode.Unauthorized;
        /// <summary>
        /// Written only in the catch blocks of ZalozProtokol, from the client's message. No other
        /// path clears or updates it, so an old message can outlive later successful calls.
        /// </summary>
        public string StatusMessage { get; set; } = "";

        /// <summary>
        /// Reads the timeout from ComStarter.Core.ValvivexSrvTimeout, so ComStarter.Core must
        /// already be set when this constructor runs, or the dereference throws.
        /// </summary>
        public WsServices()
            : this(ComStarter.Core.ValvivexSrvTimeout) { }

        /// <summary>
        /// Stores the timeout without validating it and logs the call under the trace switch.
        /// </summary>
        public WsServices(int timeout)
        {
            Logger.Method(ssIntf);
            this.timeOut = timeout;
        }

        /// <summary>
        /// Only logs. Each method creates and disposes its own WsConnectFaktory, so the instance
        /// holds nothing to release.
        /// </summary>
        public void Dispose()
        {
            Logger.Result(ssIntf);
        }

        /// <summary>
        /// Returns the inner text of the first node matching the XPath, resolved with the given
        /// namespace manager. It returns an empty string when nothing matches, so callers cannot
        /// tell a missing node from an empty one.
        /// </summary>
        static string SelectSingleNode(XmlDocument xml, string nodeName, XmlNamespaceManager ns)
        {
            string result = "";
            var node = xml.SelectSingleNode(nodeName, ns);
            if (node != null)
            {
                result = node.InnerText;
            }
            return result;
        }


        /// <summary>
        /// Creates a protocol record on the server from a submission document and returns the id
        /// the server assigns. Fields of ProtokolBook are filled from elements of the document, and
        /// the record is sent as JSON to the "ZalozProtokol" operation, with productionServer
        /// passed through. The result is the reply's "idprotokol" value, or -1 when the reply lacks
        /// it. It stays 0 when the gate is closed or the request throws before the reply is read.
        /// Errors are reported through StatusCode and StatusMessage rather than thrown.
        /// </summary>
        public int ZalozProtokol(CsszFunctionID podani, ISoapConsumerContract consumer, XmlDocument xmlPodani, bool frontovat, bool? productionServer)
        {
            int result = 0;
            DateTime startTime = Logger.MethodAndTrace(ssIntf);

            // The null-conditional means a missing ComStarter.Core yields null, which is not true,
            // so the method logs a warning and returns 0 instead of throwing.
            if (ComStarter.Core?.InitializeXml.TryGetEneschopenkaEnable(true) != true)
            {
                Logger.Warning(ssIntf, $"Není inicializována třída Core.");
            }
            else
            {
                // XPath lookups run on a copy with all namespaces removed, so the unprefixed names
                // below match whatever namespace the submission uses. The original document with
                // its namespaces is still what gets stored in XmlAis.
                XmlDocument xmlNoNameSpace = XmlTool.RemoveAllNamespaces(xmlPodani);
                // Created outside a using block so the catch blocks can still read its StatusCode
                // and Message. The finally block disposes it.
                var client = new WsConnectFaktory();
                    try
                    {
                        using (var protokol = new ProtokolBook())
                        {
                            protokol.TypPodani = consumer.ProtokolName;

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//OpravnePodani", v => protokol.Cinnost = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//CisloRozhodnuti", v => protokol.CisloPodani = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//KlientId", v => protokol.Icpe = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//ICO", v => protokol.Ico = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//RodneCislo", v => protokol.Rc = v);

                            // The birth date fills Rc only when no RodneCislo element exists. For
                            // example, a submission carrying only DatumNarozeni ends with Rc
                            // holding that date text.
                            if (!XmlHelper.ElementExists(xmlNoNameSpace, "./*//RodneCislo", out string _))
                                XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//DatumNarozeni", v => protokol.Rc = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//Prijmeni", v => protokol.Prijmeni = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//Jmeno", v => protokol.Jmeno = v);

                            XmlHelper.AssignIfExists(xmlNoNameSpace, "./*//Titul", v => protokol.Titul = v);

                            // The doctor's name comes from JmenoLekare, or from JmenoUzivatele
                            // when JmenoLekare is absent.
                            if (!XmlHelper.ElementExists(xmlNoNameSpace, "./*//JmenoLekare", out string val))
                                XmlHelper.ElementExists(xmlNoNameSpace, "./*//JmenoUzivatele", out val);

                            // The null-conditional keeps a missing value from throwing;
                            // surrounding whitespace is cut from a found name.
                            protokol.Lekar = val?.Trim();

                            // The queueing choice travels as the single letters "A" or "N", not as
                            // a boolean.
                            protokol.Frontovat = frontovat ? "A" : "N";
                            // Stores the full original XML, namespaces included, not the stripped
                            // copy used for the lookups.
                            protokol.XmlAis = xmlPodani.InnerXml;

                            // Marks the request as in flight. If the call throws, the catch blocks
                            // replace this with whatever status the client holds.
                            StatusCode = HttpStatusCode.Created;
                            JObject webResult = new JObject();
                            // When the reply has no "idprotokol" (SelectValue returns false), the
                            // result becomes -1. For example, a reply {"idprotokol": 42} returns
                            // 42, while a reply without that key returns -1.
                            if (!JsonTool.SelectValue(client.CallWebServiceValvivexServer("ZalozProtokol", protokol.ToJson(), this.timeOut, productionServer), "idprotokol", out result))
                            {
                                result = -1;
                            }
                        }
                        // Runs after the ProtokolBook is disposed. A non-OK status is only logged;
                        // the id, or -1, is still returned.
                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning(ssIntf, "Server StatusCode not HttpStatusCode.OK", new LoggerParams("srv.Message", client.Message)); ;
                        }
                    }
                    catch (CsszException)
                    {
                        // A CsszException is not logged here. Only the client's status and message
                        // are kept, and the result keeps its earlier value, which is 0 when the
                        // request itself threw.
                        StatusCode = client.StatusCode;
                        StatusMessage = client.Message;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception is logged without being rethrown. The status and
                        // message come from the client, just as for CsszException.
                        StatusCode = client.StatusCode;
                        StatusMessage = client.Message;
                        Logger.Exception(ex, false);
                    }
                    finally
                    {
                        // Runs on every path, so the client is released even after an exception,
                        // and the stripped document copy is dropped.
                        client.Dispose();
                        xmlNoNameSpace = null;
                    }
            }
            Logger.ResultAndTrace(ssIntf, startTime);
            return result;
        }

        /// <summary>
        /// Records a server-side answer for an existing protocol by sending a ProtokolBookUpdate to
        /// "OdpovedOK" or "OdpovedFAIL". It returns false only when an exception is caught. A
        /// closed gate or a non-OK server status still returns true, so callers must check
        /// StatusCode to detect a rejected request. The uriValvivexServer parameter is only logged.
        /// </summary>
        public bool ZapisOdpoved(string uriValvivexServer, int idProtokol, epnResult csszResult, XmlDocument xmlCssz, string status)
        {
            DateTime startTime;
            startTime = Logger.MethodAndTrace(
                new LoggerParams("uriValvivexServer", uriValvivexServer));

            bool result = true;
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    using (var protokol = new ProtokolBookUpdate())
                    {
                        protokol.ProtokolID = idProtokol;
                        // The user id is always sent as 1.
                        protokol.UzivatelID = 1; 
                        // A null csszResult leaves all three ids null instead of throwing.
                        protokol.JednotneEvidencniCislo = csszResult?.JednotneEvidencniCislo;
                        protokol.PozadavekID = csszResult?.PozadavekId;
                        protokol.OdpovedID = csszResult?.OdpovedId;

                        // A missing document sends a null XmlCssz rather than an empty string.
                        protokol.XmlCssz = xmlCssz != null ? xmlCssz.InnerXml : null;
                         
                        protokol.Status = status;

                        // Chooses "OdpovedOK" when a result exists and is either OK, VAROVANI, or
                        // stored with status "P". For example, a result in error state with status
                        // "P" goes to OdpovedOK, while a null csszResult always goes to
                        // OdpovedFAIL, whatever the status.
                        var serviceMethod = csszResult != null && (csszResult.Status == CsszResponseStatus.OK || csszResult.Status == CsszResponseStatus.VAROVANI || protokol.Status == "P") ? "OdpovedOK" : "OdpovedFAIL";

                        Logger.Info($"WSService.ZalozOdpoved.{serviceMethod}");
                        using (var client = new WsConnectFaktory())
                        {
                            StatusCode = HttpStatusCode.Created;
                            // The reply body is not inspected; only the status that follows
                            // decides what gets logged.
                            JObject webResult = client.CallWebServiceValvivexServer(serviceMethod, protokol.ToJson(), this.timeOut);

                            StatusCode = client.StatusCode;
                            if (client.StatusCode != HttpStatusCode.OK)
                            {
                                Logger.Warning("WSService.ZalozOdpoved.ServiceError", new LoggerParams("srv.Message", client.Message));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every exception, CsszException included, is logged and turned into a false
                    // result here, without being rethrown.
                    Logger.Exception(ex, false);
                    result = false;
                }
            }
            Logger.ResultAndTrace(startTime);
            return result;
        }

        /// <summary>
        /// Marks a protocol as blocked by sending its id with stav "B" to the "ZablokujPodani"
        /// operation. It returns true unless a general exception is caught. A non-OK status only
        /// logs a warning, and the uriValvivexServer parameter is only logged.
        /// </summary>
        public bool ZablokujPodani(string uriValvivexServer, int idProtokol)
        {
            DateTime startTime = Logger.MethodAndTrace(
                new LoggerParams("uriValvivexServer", uriValvivexServer),
                new LoggerParams("idProtokol", idProtokol.ToString()));

            bool result = true;
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    // The payload is just the protocol id and the fixed state letter "B".
                    JObject data = new JObject(
                        new JProperty("idprotokol", idProtokol),
                        new JProperty("stav", "B"));

                    JObject webResult = new JObject();

                    Logger.Info("WSService.ZablokujPodani.requestJson",
                        new LoggerParams("jsonRequest", data?.ToString()));

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("ZablokujPodani", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning("WSService.ZablokujPodani.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException)
                {
                    // A CsszException sets BadRequest and is rethrown unless AutoShowExceptions is
                    // set. When it is swallowed, the method still returns true.
                    StatusCode = HttpStatusCode.BadRequest;
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                    // Only general exceptions turn the result into false.
                    result = false;
                }
            }
            Logger.ResultAndTrace(startTime, new LoggerParams("return", result.ToString()));
            return result;
        }


        /// <summary>
        /// Asks the "PocetNeodeslanych" operation for a count and returns its "pocetneodeslanych"
        /// value. The result is 0 when the gate is closed or the request throws. Unlike
        /// PocetZablokovanych, the count is read inside the using block and even when the status is
        /// not OK. The uriValvivexServer parameter is not used.
        /// </summary>
        public int PocetNeodeslanych(string uriValvivexServer)
        {
            // Logs without the trace switch, unlike the constructor and ZalozProtokol.
            DateTime now = Logger.Method();
            int intResult = 0;
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    // The operation takes no arguments, so an empty object is sent.
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("PocetNeodeslanych", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning("WSService.PocetNeodeslanych.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }

                        JsonTool.SelectValue(webResult, "pocetneodeslanych", out intResult);
                    }
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                }
            }
            Logger.Result(now, new LoggerParams("return", intResult.ToString()));
            return intResult;
        }

        /// <summary>
        /// Returns the "pocetzablokovanych" count from the "PocetZablokovanych" operation. The
        /// default is -1, so a closed gate or a failed request can be told apart from a real count
        /// of 0.
        /// </summary>
        public int PocetZablokovanych(string uriValvivexServer)
        {
            DateTime now = Logger.MethodAndTrace(
                new LoggerParams("uriValvivexServer", uriValvivexServer));

            int result = -1;
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("PocetZablokovanych", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning("WSService.PocetZablokovanych.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }

                    // Read after the client is disposed, using the reply that was already kept in
                    // webResult.
                    JsonTool.SelectValue(webResult, "pocetzablokovanych", out result);
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the CsszException path, this one leaves StatusCode at whatever the
                    // client last reported, or at Created if the call itself threw.
                    Logger.Exception(ex, false);
                }
            }
            Logger.ResultAndTrace(now, new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Returns the server's "casovaznacka" time from the "PosledniOdeslani" operation. The
        /// sentinel 1 January 1900 comes back when the gate is closed or the status is not OK.
        /// </summary>
        public DateTime PosledniOdeslani(string uriValvivexServer)
        {
            DateTime now = Logger.Method(
                new LoggerParams("uriValvivexServer", uriValvivexServer));

            // The day and month are both 1, so the sentinel reads the same whether the culture
            // orders dates day-first or month-first.
            DateTime objResult = DateTime.Parse("1.1.1900");
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("PosledniOdeslani", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode == HttpStatusCode.OK)
                        {
                            Logger.Info("WSService.PosledniOdeslani.responseJson",
                                new LoggerParams("jsonResponse", webResult?.ToString()),
                                new LoggerParams("srv.Message", client.Message));

                            // The timestamp is read only for an OK status; any other status keeps
                            // the sentinel and logs a warning.
                            JsonTool.SelectValue(webResult, "casovaznacka", out objResult);
                        }
                        else
                        {
                            Logger.Warning("WSService.PosledniOdeslani.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // Here general exceptions are also rethrown unless AutoShowExceptions is set,
                    // so callers of this method can see any exception, not only CsszException.
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }

                }
            }
            Logger.Result(now, new LoggerParams("return", objResult.ToString()));
            return objResult;
        }


        /// <summary>
        /// Uses the "KeepAlive" operation to fetch the server's "verze" string and returns it
        /// unchanged. It returns an empty string when the gate is closed, the status is not OK, the
        /// key is missing, or an exception occurs. Exceptions are never rethrown here, and nothing
        /// is logged on entry or exit.
        /// </summary>
        public string WarFullVersion(string uriValvivexServer)
        {
            string result = "";
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("KeepAlive", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode == HttpStatusCode.OK)
                        {
                            string strVersion;
                            if (JsonTool.SelectValue(webResult, "verze", out strVersion))
                            {
                                result = strVersion;
                            }
                        }
                        else
                        {
                            Logger.Warning("WSService.WarFullVersion.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException)
                {
                    // A CsszException is swallowed with only the status changed, whatever
                    // AutoShowExceptions says.
                    StatusCode = HttpStatusCode.BadRequest;
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);

                }
            }
            return result;
        }

        /// <summary>
        /// Like WarFullVersion, it reads "verze" from "KeepAlive" and returns the full string
        /// through fullVersion. The result is the integer before the first dot: "12.3.4" gives 12,
        /// "abc.1" gives 0, and "7" with no dot gives 0 while fullVersion is still "7".
        /// </summary>
        public int WarVersion(string uriValvivexServer, out string fullVersion)
        {
            int result = 0;
            fullVersion = "";
            DateTime now = Logger.Method(new LoggerParams("uriValvivexServer", uriValvivexServer));

            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        webResult = client.CallWebServiceValvivexServer("KeepAlive", data, this.timeOut);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode == HttpStatusCode.OK)
                        {
                            string strVersion;
                            if (JsonTool.SelectValue(webResult, "verze", out strVersion))
                            {
                                fullVersion = strVersion;
                                // Without a dot, result keeps its initial 0.
                                int pos = strVersion.IndexOf(".");
                                if (pos > -1)
                                {
                                    string majorVersion = strVersion.Substring(0, pos);
                                    // A prefix that is not a whole number resets the result to 0,
                                    // because TryParse may leave another value on failure.
                                    if (!int.TryParse(majorVersion, out result))
                                    {
                                        result = 0;
                                    }
                                }
                                
                            }
                        }
                        else
                        {
                            Logger.Warning("WSService.WarVersion.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);

                }
            }
            Logger.Result(now, new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Same check as the overload below, with the server time discarded.
        /// </summary>
        public bool KeepAlive(string uriValvivexServer)
        {
            return KeepAlive(uriValvivexServer, out _);
        }

        /// <summary>
        /// Returns true only when the "KeepAlive" operation answers with an OK status. The server's
        /// "casovaznacka" time is then passed out; otherwise the 1 January 1900 sentinel is.
        /// Exceptions are logged or swallowed, never rethrown.
        /// </summary>
        public bool KeepAlive(string uriValvivexServer, out DateTime serverDateTime)
        {
            DateTime now = Logger.Method(new LoggerParams("uriValvivexServer", uriValvivexServer));
            var result = false;


            serverDateTime = DateTime.Parse("1.1.1900");
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject data = new JObject();
                    JObject webResult = new JObject();

                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        // Uses a fixed 2000 instead of the instance timeout, so a liveness check
                        // stays short even when timeOut is large.
                        webResult = client.CallWebServiceValvivexServer("KeepAlive", data, 2000);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode == HttpStatusCode.OK)
                        {
                            JsonTool.SelectValue(webResult, "casovaznacka", out serverDateTime);
                            // Success depends only on the status, not on whether the timestamp
                            // could be read.
                            result = true;
                        }
                        else
                        {
                            Logger.Warning("WSService.KeepAlive.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);

                }
            }
            Logger.Result(now, new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Fetches one protocol from the "DejPodani" operation and returns the reply object as it
        /// is. On an exception, the returned object gets an "internalError" property with the
        /// exception message. That object is the initial empty one when the call itself threw.
        /// </summary>
        public JObject DejPodani(int idProtokol, bool isViewOnly = true, bool isExport = false)
        {
            DateTime now = Logger.Method(
                new LoggerParams("idProtokol", idProtokol.ToString()),
                new LoggerParams("isViewOnly", isViewOnly.ToString()),
                new LoggerParams("isExport", isExport.ToString()));
            
            JObject result = new JObject();
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    // The flags are sent as the strings "true"/"false", and isExport travels under
                    // the key "isbisonly".
                    JObject data = new JObject(
                        new JProperty("idprotokol", idProtokol),
                        new JProperty("isviewonly", isViewOnly ? "true" : "false"),
                        new JProperty("isbisonly", isExport ? "true" : "false"));
                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        // Allows 5000 more than the instance timeout, for example 20000 with the
                        // default 15000.
                        result = client.CallWebServiceValvivexServer("DejPodani", data, this.timeOut + 5000);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning("WSService.DejPodani.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }

                    }
                }
                catch (CsszException ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    // The error is added to the result before a possible rethrow, so it is visible
                    // only when AutoShowExceptions lets the method return.
                    result.Add(new JProperty("internalError", ex.Message));
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                    result.Add(new JProperty("internalError", ex.Message));

                }
            }
            Logger.Result(now, new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Converts the filter into a JObject through JsonConvert and forwards it, with
        /// filter.UriValvivexServer, to the JObject overload. The result is null when the gate is
        /// closed or a general exception is caught here. Otherwise it is that overload's reply or
        /// error object.
        /// </summary>
        public JObject DejSeznamAsJObject(WsFilter filter)
        {
            DateTime now = Logger.Method();

            JObject result = null;
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject jsonFiltr = JObject.Parse(JsonConvert.SerializeObject(filter));
                    // The JObject argument selects the overload that performs the "DejSeznam"
                    // request.
                    result = DejSeznamAsJObject(filter.UriValvivexServer, jsonFiltr);
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);

                }
            }
            Logger.Result(now, new LoggerParams("return", result?.ToString()));
            return result;
        }

        /// <summary>
        /// Parses a filter given as JSON text and forwards it to the JObject overload. Malformed
        /// text is caught as a general exception and returned as an object with an "internalError"
        /// property.
        /// </summary>
        public JObject DejSeznamAsJObject(string uriValvivexServer, string jsonFiltr)
        {
            JObject result = new JObject();

            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    JObject jsonFiltrObject = JObject.Parse(jsonFiltr);
                    result = DejSeznamAsJObject(uriValvivexServer, jsonFiltrObject);
                }
                catch (CsszException)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    // Unlike the other overloads, this one always rethrows a CsszException,
                    // whether or not AutoShowExceptions is set.
                    throw;
                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                    result.Add(new JProperty("internalError", ex.Message));
                }
            }

            return result;
        }

        /// <summary>
        /// Performs the "DejSeznam" request with the given filter and returns the reply. No timeout
        /// is passed, so the client's own default applies instead of the instance timeout. On
        /// errors it returns an object carrying "internalError", as DejPodani does.
        /// </summary>
        public JObject DejSeznamAsJObject(string uriValvivexServer, JObject jsonFiltr)
        {
            // Takes the current time directly instead of through Logger.Method, so only the result
            // is logged for this overload.
            DateTime now = DateTime.Now;
            JObject result = new JObject();

            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    using (var client = new WsConnectFaktory())
                    {
                        StatusCode = HttpStatusCode.Created;
                        result = client.CallWebServiceValvivexServer("DejSeznam", jsonFiltr);

                        StatusCode = client.StatusCode;
                        if (client.StatusCode != HttpStatusCode.OK)
                        {
                            Logger.Warning("WSService.DejSeznamAsJObject.ServiceError", new LoggerParams("srv.Message", client.Message));
                        }
                    }
                }
                catch (CsszException ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    result.Add(new JProperty("internalError", ex.Message));
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }

                }
                catch (Exception ex)
                {
                    StatusCode = HttpStatusCode.BadRequest;
                    Logger.Exception(ex, false);
                    result.Add(new JProperty("internalError", ex.Message));

                }
            }
            Logger.Result(now, new LoggerParams("return", result.ToString()));
            return result;
        }

        /// <summary>
        /// Reads the JObject list returned by the filter overload into a SeznamProtokolu. It
        /// returns null when ReadFromJson reports failure, and an empty list object when the gate
        /// is closed. A swallowed CsszException returns the list object as it stood when the
        /// exception occurred. Only CsszException is caught here; other exceptions reach the
        /// caller.
        /// </summary>
        public SeznamProtokolu DejSeznamAsObject(WsFilter filter)
        {
            SeznamProtokolu result = new SeznamProtokolu();
            if (ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true))
            {
                try
                {
                    if (!result.ReadFromJson(DejSeznamAsJObject(filter)))
                    {
                        result = null;
                    }
                }
                catch (CsszException)
                {
                    if (!ComStarter.AutoShowExceptions)
                    {
                        throw;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Stores a notification through the "ZalozNotifikaceBIS" operation, sending the body
        /// Base64-encoded. It returns true only when the reply has exactly one property; any
        /// exception during the request gives false. There is no gate check and no StatusCode
        /// update here.
        /// </summary>
        public bool ZalozNotifikaci(string idNotifikace, string icpe, string body)
        {
            bool result = true;
            using (var client = new WsConnectFaktory())
            {
                JObject data = new JObject(
                    new JProperty("notifikaceid", idNotifikace),
                    new JProperty("icpe", icpe),
                    new JProperty("xml", Base64.Encode(body)));
                try
                {
                    // For example, a reply with one property counts as success, while an empty
                    // reply or one with two properties counts as failure.
                    result = client.CallWebServiceValvivexServer("ZalozNotifikaceBIS", data).Count == 1;
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Updates a notification through the "UpravNotifikaceBIS" operation. Success is signalled
        /// by an empty reply, so any property in the reply gives false, as does any exception
        /// during the request. It throws ExternalException before any request when
        /// ComStarter.Core.DbVersion is below 4.
        /// </summary>
        public bool UpravNotifikace(string idNotifikace, string icpe, string body, string stav)
        {
            bool result = true;
            if (ComStarter.Core.DbVersion < 4)
                throw new ExternalException();

                using (var client = new WsConnectFaktory())
            {
                JObject data = new JObject();
                // The id and icpe are always sent, even when empty.
                data.Add(new JProperty("notifikaceid", idNotifikace));
                data.Add(new JProperty("icpe", icpe));
                // The body and state are sent only when not blank, so a blank argument leaves that
                // field out of the request instead of clearing it.
                if (!string.IsNullOrWhiteSpace(body))
                    data.Add(new JProperty("xml", Base64.Encode(body)));
                if (!string.IsNullOrWhiteSpace(stav))
                    data.Add(new JProperty("stav", stav));
                try
                {
                    var jj = client.CallWebServiceValvivexServer("UpravNotifikaceBIS", data);
                    // For example, a reply {} leaves the result true, while a reply with any key
                    // makes it false.
                    if (jj.Count > 0)
                    {
                        result = false;
                    }
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Queries notifications through "DejNotifikaceBIS" and returns the reply unchanged. Each
        /// filter value is sent only when not blank, so calling with all defaults sends an empty
        /// object. There is no gate check, no exception handling and no StatusCode update, so
        /// request failures reach the caller.
        /// </summary>
        public JObject DejNotifikace(string idNotifikace = "", string icpe = "", string stav = "")
        {
            JObject result = null;
            JObject data = new JObject();
            if (!string.IsNullOrWhiteSpace(idNotifikace))
                data.Add(new JProperty("notifikaceid", idNotifikace));
            if (!string.IsNullOrWhiteSpace(icpe))
                data.Add(new JProperty("icpe", icpe));
            if (!string.IsNullOrWhiteSpace(stav))
                data.Add(new JProperty("stav", stav));

            using (var client = new WsConnectFaktory())
            {
                result = client.CallWebServiceValvivexServer("DejNotifikaceBIS", data);
            }
            return result;
        }
    }

}
