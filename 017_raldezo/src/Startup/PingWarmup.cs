/*
 * Sends one SOAP Ping over HTTPS to each selected server service so it starts up, and reports
 * whether all of them have answered. The constructor filters the requested names against the
 * manifest and seeds a concurrent map from each name to null. StartPingWarmup then fires
 * asynchronous requests whose callbacks remove a name on success or store the exception on
 * failure. Names with no known path are removed at once without a request. TestPingWarmup, called
 * after StartPingWarmup, can wait on a handle and then reads the map: it returns true only once
 * the map is empty, and wraps any stored failures in an AggregateException.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace raldezo.Startup
{
    /// <summary>
    /// Zahřívá služby (ping)
    /// </summary>
    internal class PingWarmup
    {
        /// <summary>
        /// Trace switch named after the lowercased class name; its default value "1" turns tracing
        /// on unless configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(PingWarmup).Name.ToLowerInvariant()
        , $@"Protokoluje {nameof(PingWarmup)}", "1");
        private Guid dbid;
        private string port;
        private string server;
        /// <summary>
        /// Maps each service still awaited to null while its ping is pending, or to the exception
        /// of a failed ping. Request callbacks change it from other threads, hence the concurrent
        /// dictionary built in the constructor.
        /// </summary>
        private IDictionary<string, Exception> services;
        public PingWarmup(string[] services, string server, string port, Guid dbid, XmlElement manifest, string aisType = null, string aisUrl = null)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|+{nameof(PingWarmup)}|{DateTime.Now:o}|{string.Join(",",services)}|{server}|{port}|{dbid}|{(manifest != null ? manifest.OuterXml : "")}");
            this.server = server;
            this.port = port;
            this.dbid = dbid;
            AisType = aisType;
            AisUrl = aisUrl;

            // A known service is kept only when ClientRaw.IsServerProductMindateInstalled returns
            // true for the manifest with that service's id and minimum string. Any other name
            // passes the filter unchanged and is dropped later by ResolveService.
            var servicesFiltered = services.Where(service =>
            {
                switch (service.ToLowerInvariant())
                {
                    case "ebooking":
                        return ClientRaw.IsServerProductMindateInstalled(manifest, "{CF314AF7-682B-4C77-B164-6FB0080D2726}", "201612021200");

                    case "ecommunication":
                        return ClientRaw.IsServerProductMindateInstalled(manifest, "{3850A53F-8A0E-45E1-9F11-D801237D3694}", "201609061200");

                    case "brevir":
                        return ClientRaw.IsServerProductMindateInstalled(manifest, "{2ED5E236-8C33-44A9-8A5E-64780464A80E}", "201608061200");
           
                    default:
                        return true;
                }
            }).ToArray();
   
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|{nameof(servicesFiltered)}|{DateTime.Now:o}|{string.Join(",", servicesFiltered)}");

            // Every remaining name starts with a null value, meaning not yet answered and not
            // failed. An empty filter result leaves IsPingWarmupDemanded false.
            this.services = new ConcurrentDictionary<string, Exception>(servicesFiltered.Select(s => new KeyValuePair<string, Exception>(s, null)));
        }

      
        /// <summary>
        /// Writes a SOAP 1.1 envelope in UTF-8 whose body holds one empty Ping element. Flush
        /// pushes the buffered bytes into the stream; the caller owns the stream and disposes it
        /// afterward.
        /// </summary>
        private static void CreatePingRequest(Stream memStream)
        {
            XmlTextWriter xtw = new XmlTextWriter(memStream, Encoding.UTF8);

            xtw.WriteStartDocument();
            xtw.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");

            xtw.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");

            xtw.WriteStartElement("", "Ping", "http://cz.valvivex.com/");
            xtw.WriteEndElement();

            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Flush();
        }
      
        
        /// <summary>
        /// Vrací true pokud je pingWarmup nějak vyžadován
        /// </summary>
        public bool IsPingWarmupDemanded
        {
            get
            {
                return services.Count > 0;
            }
        }
        private string AisType { get; set; }
        private string AisUrl { get; set; }

        /// <summary>
        /// Testuje připravenost služeb, pokud je všechno v pořádku vrací true a nastaví pingWarmupException na null 
        /// </summary>
        /// <param name="waitHandle">ReqQueueItem, s kterým je čekáno</param>
        /// <param name="timeout">doba čekání , pokud se služby rozeběhnou dřív je vráceno po tomto dřívějším okamžiku</param>
        /// <param name="pingWarmupException">pokud se nepodaří nějaká ze služeb spustit, je zde uložena chyba. null pokud je vrácena true</param>
        public bool TestPingWarmup( WaitHandle waitHandle, int timeout, out Exception pingWarmupException)
        {
            // The wait is skipped for a zero or negative timeout, so the map is then read
            // immediately; the wait ends early if the handle is signalled.
            if (timeout > 0)
            {
                waitHandle.WaitOne(timeout);
            }

            // True only when every service has been removed, that is, it answered or had no path.
            // A failed service keeps its entry, so any failure makes this false. Example: for
            // {ebooking, brevir}, if ebooking answered and brevir failed, the map holds brevir
            // with its exception, ret is false, and the message below names brevir.
            bool ret = !IsPingWarmupDemanded;

            // Entries still pending (null) are not errors; only stored exceptions are gathered.
            Queue<KeyValuePair<string, Exception>> errors = new Queue<KeyValuePair<string, Exception>>();
            foreach(var srv in services)
            {
                if (srv.Value != null)
                {
                    errors.Enqueue(srv);
                }
            }

            if (errors.Count > 0)
            {
                string message = $"Selhala inicializace služby {string.Join(",", errors.Select(x => x.Key)).ToString()}";
                pingWarmupException = new AggregateException(message, errors.Select(x => x.Value).ToArray());
            }
            else
            {
                pingWarmupException = null;
            }

            return ret;
        }

        public void StartPingWarmup()
        {
            // Keys are copied first because the callbacks, including the synchronous removal of
            // unresolvable names, change the dictionary while the loop runs. This local shadows
            // the field.
            var services = this.services.Keys.ToArray();
            // Success removes the name. Failure stores the exception under the name, so the
            // service stays counted as unfinished.
            PingServicesAsync(server, port, services, dbid, serviceName => { this.services.Remove(serviceName); }, (serviceName, ex) => { this.services[serviceName] = ex; }, AisType, AisUrl);
        }

        private static void PingAsync(string server, string port, string path, string interfaceName, Action commit,
            Action<Exception> reportException, string aisType, string aisUrl)
        {
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|warmup retry|{DateTime.Now:o}");

            // The path from ResolveService begins with '/', so it joins directly after the port.
            Uri uri = new Uri($"https://{server}:{port}{path}");
            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|starting async coldStart rq|{DateTime.Now:o}|{uri}");

            HttpWebRequest req = (HttpWebRequest) HttpWebRequest.Create(uri);

            var proxy = ConfigurationManager.AppSettings["proxy"];
            
            // The proxy appSetting acts only as a switch. A missing or blank value, or "0", sends
            // the request without a proxy. Any other value uses the system default proxy, not the
            // configured text.
            req.Proxy = string.IsNullOrWhiteSpace(proxy) || "0".Equals(proxy) ? null : WebRequest.DefaultWebProxy;

            req.Method = "POST";
            req.ContentType = "text/xml; charset=utf-8";
            // SOAPAction holds the quoted action string chosen by ResolveService.
            req.Headers.Add($"SOAPAction: \"{interfaceName}\"");
            req.Headers.Add("X-VALVIVEX-AISTYPE", aisType);
            req.Headers.Add("X-VALVIVEX-AISURL", aisUrl);
            // Both steps are asynchronous. The callback writes the envelope and closes the request
            // stream, and only then begins reading the response, so the body is complete before
            // the response is requested.
            req.BeginGetRequestStream(getRequestStreamAsyncResult =>
            {
                try
                {
                    Stream s = req.EndGetRequestStream(getRequestStreamAsyncResult);
                    using (s)
                        CreatePingRequest(s);

                    req.BeginGetResponse(getResponseAsyncResult =>
                    {
                        Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|coldStart rq async|{DateTime.Now:o}");
                        try
                        {
                            WebResponse response = req.EndGetResponse(getResponseAsyncResult);
                            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|coldStart rq success|{DateTime.Now:o}");
                            response.Close();

                            // commit runs only after a response was obtained and closed. An HTTP
                            // error status surfaces as a WebException from EndGetResponse and goes
                            // to reportException instead.
                            commit();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|coldStart rq FAILED|{DateTime.Now:o}");
                            Trace.WriteLine(e.ToString());
                            reportException(e);
                            req.Abort();
                        }
                    }, null);
                }
                catch (Exception e)
                {
                    // Failures while obtaining or writing the request stream are reported the same
                    // way, but no response is requested.
                    Trace.WriteLineIf(ssIntf.Enabled, $"[{ssIntf.DisplayName}]|coldStart (writing stream) rq FAILED|{DateTime.Now:o}");
                    Trace.WriteLine(e.ToString());
                    reportException(e);
                }
            }, null);
        }

       

        /// <summary>
        /// Each service is either pinged with callbacks bound to its name or, when ResolveService
        /// knows no path for it, removed at once on the calling thread.
        /// </summary>
        private static void PingServicesAsync(string server, string port, IEnumerable<string> services, Guid dbid, Action<string> removeService,
            Action<string, Exception> reportServiceEx, string aisType, string aisUrl)
        {
            foreach (var service in services)
            {
                if (ResolveService(service, dbid, out var path, out var interfaceName))
                {
                    PingAsync(server, port, path, interfaceName, () => removeService(service),
                        ex => reportServiceEx(service, ex), aisType, aisUrl);
                }
                else
                {
                    removeService(service);
                }
            }
        }

        /// <summary>
        /// Maps the three known names, ignoring case, to a URL path and SOAP action. Any other name
        /// leaves both null and returns false. Example: "eBooking" returns true with the ebooking
        /// path; "foo" returns false.
        /// </summary>
        private static bool ResolveService(string service, Guid dbid, out string path, out string interfaceName)
        {
            path = null;
            interfaceName = null;
            switch (service.ToLowerInvariant())
            {
                case "ebooking":
                    path = "/ebooking/ebooking-1";
                    interfaceName = "http://cz.valvivex.com/IDataManagerServer/Ping";
                    break;
                case "ecommunication":
                    path = "/ecommunication/ecommunication-1/dorrilin.svc";
                    interfaceName = "http://cz.valvivex.com/IMSQLWcfInterface/Ping";
                    break;
                case "brevir":
                    path = "/brevir/brevir-1/dorrilin.svc";
                    interfaceName = "http://cz.valvivex.com/IMSQLWcfInterface/Ping";
                    break;
            }

            return !string.IsNullOrWhiteSpace(path) && !string.IsNullOrWhiteSpace(interfaceName);
        }
    }
}
