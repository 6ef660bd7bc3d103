// Stands in for the program's application server ("cgmserver") as 017 (raldezo) calls it over HTTPS:
// - the SOAP service IAuth at /servercore/Auth (namespace http://cz.valvivex.com/, SOAP 1.1 as WCF's basic binding
//   sends it): AisGetInfoByUrl, AisGetInfoById, AisSubscribe, AisInitModule, AisStart, GetCert, Logout,
//   AisBackupInit/GetStatus/Cancel/GetManifest, LdapLogin/LdapList/LdapLookup;
// - REST: GET servercore/G2/GetAisList, POST servercore/warmup/waitservicesstatus|restartservices|restartsubservices
//   (after a restart one more service runs at each status question), the ncc paths (token get/validate,
//   customer-data, cgmsvet-api-mail), the update pages (/upgrade/...), the SOAP Ping of the server modules and any other
//   POST of an XML document (a document the server renders: answered with the text of the posted document).
// - the credential vault at servercore/alcatraz/ (save/load/delete credentials, for the practice and for a user; targets).
// It keeps what it is sent: the practice databases subscribed by (AIS type, AIS URL) with their DBID, the modules
// initialised in each, the e-mails sent and the vault's credentials (their passwords encrypted by the client). The deployment it reports (the "deploy" part of the manifest) is its own
// installation list below. It is no licence server: AisStart (which hands the server the host's serial and key), the
// token service and the update pages (signed in with the licence) always refuse; token validation answers INVALID.
// There is no directory server behind the Ldap* operations: logins are not valid and look-ups find nobody.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace LoopbackServers
{
    public class ApplicationServerService : HttpsLoopbackService
    {
        public override string Name => "appserver";
        public override int DefaultPort => 18470;

        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace C = "http://cz.valvivex.com/";

        // The server's installation: product code, name, product version, last-save date (yyyyMMddHHmmss).
        static readonly string[][] Deployment =
        {
            new[] { "{8FE2C676-72E8-4024-9066-710FE32112E8}", "servercore", "6.1.0.120", "20240612101500" },
            new[] { "{3850A53F-8A0E-45E1-9F11-D801237D3694}", "ecommunication", "2.4.0.31", "20240518090000" },
            new[] { "{CF314AF7-682B-4C77-B164-6FB0080D2726}", "ebooking", "1.2.0.7", "20240301120000" },
        };

        class Database
        {
            public Guid Id;
            public string AisType, AisUrl, Name;
            public readonly Dictionary<string, int> Modules = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        }

        readonly object sync = new object();
        readonly List<Database> databases = new List<Database>();
        readonly List<string> mails = new List<string>();
        readonly Dictionary<Guid, int> backupPolls = new Dictionary<Guid, int>();
        int starting; // services still starting after a restart: one more runs at each status question
        // the credential vault: encrypted credentials by key (thumbprint of the holder's public key), target and user
        readonly Dictionary<string, Dictionary<string, string>> credentials = new Dictionary<string, Dictionary<string, string>>();

        protected override Response Handle(Request request)
        {
            string path = request.Path.TrimEnd('/');
            if (path.Equals("/servercore/Auth", StringComparison.OrdinalIgnoreCase))
                return Auth(request);
            if (path.Equals("/servercore/G2/GetAisList", StringComparison.OrdinalIgnoreCase))
                return AisList();
            if (path.Equals("/servercore/warmup/waitservicesstatus", StringComparison.OrdinalIgnoreCase))
                return ServicesStatus();
            if (path.Equals("/servercore/warmup/restartservices", StringComparison.OrdinalIgnoreCase)
                || path.Equals("/servercore/warmup/restartsubservices", StringComparison.OrdinalIgnoreCase))
            {
                lock (sync)
                    starting = Deployment.Length;
                Console.WriteLine("appserver: " + path.Substring(path.LastIndexOf('/') + 1));
                return new Response { Body = "{\"status\":\"RESTARTING\",\"services\":" + Deployment.Length + "}" };
            }
            if (path.StartsWith("/servercore/alcatraz/", StringComparison.OrdinalIgnoreCase))
                return Alcatraz(path.Substring("/servercore/alcatraz/".Length).ToLowerInvariant(), request);
            if (path.Equals("/ncc/token/get", StringComparison.OrdinalIgnoreCase))
                return new Response { Status = 403, Body = "{\"status\":\"REFUSED\",\"message\":\"Licence nebyla ověřena.\"}" };
            if (path.Equals("/ncc/token/validate", StringComparison.OrdinalIgnoreCase))
                return new Response { Body = "{\"status\":\"INVALID\"}" };
            if (path.StartsWith("/upgrade/", StringComparison.OrdinalIgnoreCase))
                return new Response { Status = 403, ContentType = "text/plain", Body = "Licence nebyla ověřena: aktualizace nejsou k dispozici." };
            if (path.Equals("/ncc/customer-data", StringComparison.OrdinalIgnoreCase))
                return CustomerData(request);
            if (path.Equals("/ncc/cgmsvet-api-mail", StringComparison.OrdinalIgnoreCase))
                return Mail(request);
            if (request.Method == "POST" && request.Body.TrimStart('\ufeff', ' ', '\r', '\n', '\t').StartsWith("<"))
                return request.Headers.ContainsKey("SOAPAction") ? Ping(request) : Render(request);
            if (request.Method == "GET" && path.Length == 0)
                return new Response { ContentType = "text/plain", Body = "application server stand-in" };
            return new Response { Status = 404, ContentType = "text/plain", Body = "Not found: " + request.Path };
        }

        // ---- SOAP IAuth ----

        Response Auth(Request request)
        {
            XElement operation;
            try
            {
                operation = XDocument.Parse(request.Body).Root.Element(Soap + "Body").Elements().First();
            }
            catch (Exception e)
            {
                return Fault("s:Client", "Neplatný požadavek: " + e.Message);
            }
            string name = operation.Name.LocalName;
            if (operation.Name.Namespace != C)
                return Fault("s:Client", "Neznámý jmenný prostor operace: " + operation.Name.NamespaceName);
            string P(string p) => operation.Elements().FirstOrDefault(e => e.Name.LocalName == p)?.Value;
            Console.WriteLine("appserver: " + name + "(" + string.Join(", ", operation.Elements().Select(e => e.Name.LocalName + "="
                + (e.Value.Length > 40 ? e.Value.Substring(0, 37).Replace('\n', ' ') + "..." : e.Value))) + ")");
            lock (sync)
            {
                switch (name)
                {
                    case "AisGetInfoByUrl":
                        {
                            var db = Find(P("AisType"), P("AisUrl"));
                            return Reply(name, Bool(db != null), new XElement(C + "AisManifest", Manifest(db, P("AisType"), P("AisUrl"))),
                                new XElement(C + "ServerName", "127.0.0.1"), new XElement(C + "ServerPort", Port),
                                new XElement(C + "AisDbId", db?.Id ?? Guid.Empty));
                        }
                    case "AisGetInfoById":
                        {
                            var db = databases.FirstOrDefault(d => d.Id.ToString() == ParseGuid(P("AisDbId")).ToString());
                            return Reply(name, Bool(db != null), new XElement(C + "AisManifest", Manifest(db, db?.AisType, db?.AisUrl)));
                        }
                    case "AisSubscribe":
                        {
                            string type = P("AisType"), url = P("AisUrl");
                            if (string.IsNullOrWhiteSpace(type) || string.IsNullOrWhiteSpace(url))
                                return Fault("s:Client", "AisType a AisUrl jsou povinné.");
                            var db = Find(type, url);
                            if (db == null)
                                databases.Add(db = new Database { Id = Guid.NewGuid(), AisType = type, AisUrl = url, Name = "db" + (databases.Count + 1) });
                            return Reply(name, db.Id.ToString(), new XElement(C + "AisManifest", Manifest(db, type, url)));
                        }
                    case "AisInitModule":
                        {
                            var id = ParseGuid(P("DbId"));
                            var db = databases.FirstOrDefault(d => d.Id == id);
                            if (db == null)
                                return Fault("s:Client", "Databáze " + P("DbId") + " neexistuje.");
                            string module = P("ModuleName");
                            if (!int.TryParse(P("ModuleVersion"), out int version) || string.IsNullOrWhiteSpace(module))
                                return Fault("s:Client", "ModuleName a ModuleVersion jsou povinné.");
                            int previous = db.Modules.TryGetValue(module, out int v) ? v : 0;
                            if (version > previous)
                                db.Modules[module] = version;
                            // the answer is the database's manifest, which now lists the module
                            return Reply(name, new XElement(C + "AisManifest", Manifest(db, db.AisType, db.AisUrl)));
                        }
                    case "AisStart":
                        return Fault("s:Client", "Licenci se nepodařilo ověřit (sériové číslo " + P("serial") + ").");
                    case "GetCert":
                        return Reply(name, Convert.ToBase64String(Encoding.ASCII.GetBytes("CN=127.0.0.1, O=VALVIVEX loopback")),
                            new XElement(C + "ServerPort", Port));
                    case "Logout":
                        return Reply(name);
                    case "LdapLogin":
                        return Reply(name, new XElement(C + "LdapLoginResult", new XElement(C + "IsValid", "false"),
                            new XElement(C + "SessionId", ""), new XElement(C + "Trace", NoDirectory)), Nil("AuthInfo"));
                    case "LdapLookup":
                        return Reply(name, new XElement(C + "LdapLookupResult", new XElement(C + "IsSucessful", "false"),
                            new XElement(C + "Trace", NoDirectory)), Nil("AuthInfo"));
                    case "LdapList":
                        return Reply(name, new XElement(C + "LdapListResult", new XElement(C + "Trace", NoDirectory)), Nil("AuthInfos"));
                    case "AisBackupInit":
                        {
                            var job = ParseGuid(P("JobId"));
                            backupPolls[job] = 0;
                            return Reply(name);
                        }
                    case "AisBackupGetStatus":
                        {
                            var job = ParseGuid(P("JobId"));
                            if (!backupPolls.TryGetValue(job, out int polls))
                                return Fault("s:Client", "Úloha " + P("JobId") + " neexistuje.");
                            backupPolls[job] = ++polls;
                            bool? done = polls >= 2 ? true : (bool?)null;
                            return Reply(name, done.HasValue ? Bool(done.Value) : (object)new XAttribute(Xsi + "nil", "true"),
                                new XElement(C + "progress", "krok " + polls));
                        }
                    case "AisBackupCancel":
                        backupPolls.Remove(ParseGuid(P("JobId")));
                        return Reply(name);
                    case "AisBackupGetManifest":
                        return Reply(name, new XElement(C + "BackupManifest", Manifest(null, null, null)));
                    default:
                        return Fault("s:Client", "Neznámá operace " + name + ".");
                }
            }
        }

        const string NoDirectory = "Server nemá adresářovou službu.";

        static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";

        static XElement Nil(string name) => new XElement(C + name, new XAttribute(Xsi + "nil", "true"));

        Database Find(string type, string url) => databases.FirstOrDefault(d =>
            string.Equals(d.AisType, type, StringComparison.OrdinalIgnoreCase) && string.Equals(d.AisUrl, url, StringComparison.OrdinalIgnoreCase));

        static Guid ParseGuid(string text) => Guid.TryParse(text, out Guid g) ? g : Guid.Empty;

        static string Bool(bool value) => value ? "true" : "false";

        /// <summary> The manifest of a practice database: its AIS, DBID, the deployment and the modules initialised in it. </summary>
        XElement Manifest(Database db, string aisType, string aisUrl)
        {
            return new XElement("aisDb",
                new XElement("aisType", aisType ?? ""),
                new XElement("aisUrl", aisUrl ?? ""),
                db == null ? null : new XElement("dbid", db.Id.ToString("N")),
                new XElement("deploy", Deployment.Select(d => new XElement("product",
                    new XAttribute("productCode", d[0]), new XAttribute("name", d[1]),
                    new XElement("s", new XAttribute("hn", ""), new XAttribute("pv", d[2]), new XAttribute("ls", d[3]),
                        new XAttribute("td", "/srv/appserver/transfer/" + d[1]))))),
                new XElement("server", new XAttribute("name", "127.0.0.1"), new XAttribute("port", Port)),
                new XElement("installedModules", db == null ? null : db.Modules.Select(m =>
                    new XElement("module", new XAttribute("name", m.Key.ToLowerInvariant()), new XAttribute("version", m.Value)))));
        }

        /// <summary> The answer of an operation: its result (when it has one) first, then the out parameters. </summary>
        static Response Reply(string operation, params object[] results)
        {
            var response = new XElement(C + (operation + "Response"));
            if (results.Length > 0)
            {
                var first = results[0];
                response.Add(first is XElement e && e.Name.Namespace == C ? first : new XElement(C + (operation + "Result"), first));
                foreach (var r in results.Skip(1))
                    response.Add(r);
            }
            return Envelope(200, response);
        }

        static Response Fault(string code, string message) =>
            Envelope(500, new XElement(Soap + "Fault", new XElement("faultcode", code), new XElement("faultstring", message)));

        static Response Envelope(int status, XElement body)
        {
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "s", Soap.NamespaceName), new XElement(Soap + "Body", body));
            return new Response { Status = status, ContentType = "text/xml", Body = envelope.ToString(SaveOptions.DisableFormatting) };
        }

        // ---- REST ----

        /// <summary>
        /// The credential vault: it keeps the credentials as sent (the password encrypted for the holder's key) and answers
        /// them to the same key, target and user; the targets of a key; deletes.
        /// </summary>
        Response Alcatraz(string function, Request request)
        {
            var r = ParseFlatObject(request.Body);
            if (r == null || !r.TryGetValue("publicKeyThumbprint", out string key) || string.IsNullOrEmpty(key))
                return new Response { Status = 400, Body = "{\"status\":\"BAD_REQUEST\",\"message\":\"Chybí publicKeyThumbprint.\"}" };
            string V(string name) => r.TryGetValue(name, out string v) ? v : null;
            string Id(string target) => key + "|" + target + "|" + V("userId") + "|" + V("authUserId");
            Console.WriteLine("appserver: alcatraz " + function + " " + V("target"));
            lock (sync)
            {
                switch (function)
                {
                    case "savecredential":
                    case "savecredentialuser":
                        credentials[Id(V("target"))] = new Dictionary<string, string>
                        {
                            ["key"] = key, ["target"] = V("target"), ["userId"] = V("userId"),
                            ["login"] = V("loginName"), ["encryptedPassword"] = V("encryptedPassword"),
                        };
                        return new Response { Body = "{\"status\":\"OK\"}" };
                    case "loadcredential":
                    case "loadcredentialuser":
                        if (!credentials.TryGetValue(Id(V("target")), out var found))
                            return new Response { Status = 404, Body = "{\"status\":\"NOT_FOUND\",\"message\":" + Json("Přihlašovací údaje pro " + V("target") + " nejsou uloženy.") + "}" };
                        return new Response { Body = "{\"login\":" + Json(found["login"]) + ",\"encryptedPassword\":" + Json(found["encryptedPassword"]) + "}" };
                    case "deletecredential":
                        credentials.Remove(Id(V("target")));
                        return new Response { Body = "{\"status\":\"OK\"}" };
                    case "gettargets":
                        return new Response { Body = "{\"targets\":[" + string.Join(",", credentials.Values
                            .Where(c => c["key"] == key && (c["userId"] == null || c["userId"] == V("userId")))
                            .Select(c => c["target"]).Distinct().Select(t => "{\"target\":" + Json(t) + "}")) + "]}" };
                    case "deletetargets":
                        foreach (var id in credentials.Where(c => c.Value["key"] == key).Select(c => c.Key).ToList())
                            credentials.Remove(id);
                        return new Response { Body = "{\"status\":\"OK\"}" };
                    default:
                        return new Response { Status = 404, Body = "{\"status\":\"NOT_FOUND\"}" };
                }
            }
        }

        Response ServicesStatus()
        {
            int unstarted;
            lock (sync)
            {
                unstarted = starting;
                if (starting > 0)
                    starting--;
            }
            int running = Deployment.Length - unstarted;
            return new Response { Body = "{\"UnstartedServiceCount\":" + unstarted + ",\"ServiceStatuses\":[" + string.Join(",", Deployment.Select((d, i) =>
                "{\"ServiceName\":" + Json(d[1]) + ",\"Status\":" + (i < running ? "\"Running\"" : "\"StartPending\"") + ",\"Win32Error\":0,\"StartWin32Error\":0}")) + "]}" };
        }

        Response AisList()
        {
            lock (sync)
            {
                return new Response { Body = "{\"aisinfos\":[" + string.Join(",", databases.Select(d =>
                    "{\"aistype\":" + Json(d.AisType) + ",\"aisurl\":" + Json(d.AisUrl) + ",\"dbid\":" + Json(d.Id.ToString("N"))
                    + ",\"dbname\":" + Json(d.Name) + ",\"doc\":" + Json(d.AisType + " " + d.AisUrl)
                    + ",\"applicationinfo\":" + Json(Manifest(d, d.AisType, d.AisUrl).ToString(SaveOptions.DisableFormatting)) + "}")) + "]}" };
            }
        }

        // The customers known to the customer-data service (the data a customer-relations server holds), by SAP id.
        static readonly Dictionary<string, Dictionary<string, string>> Customers = new Dictionary<string, Dictionary<string, string>>
        {
            ["1000123"] = new Dictionary<string, string>
            {
                ["contact"] = "{\"name\":\"MUDr. Jana Nováková\",\"email\":\"ordinace@example.org\",\"phone\":\"+420 555 000 111\"}",
                ["address"] = "{\"street\":\"Dlouhá 12\",\"city\":\"Brno\",\"zip\":\"60200\"}",
                ["licence"] = "{\"products\":[\"PCDOKTOR\"],\"validTo\":\"2027-12-31\"}",
            },
        };

        static Response CustomerData(Request request)
        {
            if (!request.Headers.ContainsKey("Invoke") && !request.Headers.ContainsKey("Authorization"))
                return new Response { Status = 401, Body = "{\"status\":\"UNAUTHORIZED\",\"message\":\"Chybí hlavička Invoke.\"}" };
            string sapId = request.Query["corporateAccountSapId"];
            if (string.IsNullOrWhiteSpace(sapId) || !Customers.TryGetValue(sapId.Trim(), out var customer))
                return new Response { Status = 404, Body = "{\"status\":\"NOT_FOUND\",\"message\":" + Json("Zákazník " + sapId + " neexistuje.") + "}" };
            var types = (request.Query["types"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim()).ToList();
            var chosen = customer.Where(c => types.Count == 0 || types.Contains(c.Key, StringComparer.OrdinalIgnoreCase));
            return new Response { Body = "{\"corporateAccountSapId\":" + Json(sapId.Trim()) + string.Concat(chosen.Select(c => "," + Json(c.Key) + ":" + c.Value)) + "}" };
        }

        Response Mail(Request request)
        {
            if (request.Method != "POST")
                return new Response { Status = 405, Body = "{\"status\":\"METHOD_NOT_ALLOWED\"}" };
            var recipient = Regex.Match(request.Body ?? "", "\"recipient\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            var subject = Regex.Match(request.Body ?? "", "\"subject\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            if (!recipient.Success || !Regex.IsMatch(Unescape(recipient.Groups[1].Value), @"^[^@\s]+@[^@\s]+$"))
                return new Response { Status = 400, Body = "{\"status\":\"BAD_REQUEST\",\"message\":\"Chybí platný příjemce.\"}" };
            int attachments = Regex.Matches(request.Body, "\"content\"\\s*:").Count;
            lock (sync)
            {
                mails.Add(request.Body);
                Console.WriteLine("appserver: e-mail " + mails.Count + " to " + Unescape(recipient.Groups[1].Value) + ", " + attachments + " attachment(s)");
                return new Response { Body = "{\"status\":\"SENT\",\"id\":" + mails.Count + ",\"recipient\":" + Json(Unescape(recipient.Groups[1].Value))
                    + ",\"subject\":" + Json(subject.Success ? Unescape(subject.Groups[1].Value) : "") + ",\"attachments\":" + attachments + "}" };
            }
        }

        static Response Ping(Request request)
        {
            var action = request.Headers["SOAPAction"].Trim('"');
            if (!action.EndsWith("/Ping", StringComparison.Ordinal))
                return Fault("s:Client", "Neznámá akce " + action + ".");
            return Envelope(200, new XElement(C + "PingResponse"));
        }

        /// <summary> A document rendered from the posted XML: its title (root name) and each text value with its element path. </summary>
        static Response Render(Request request)
        {
            XDocument doc;
            try { doc = XDocument.Parse(request.Body.TrimStart('\ufeff')); }
            catch (Exception e) { return new Response { Status = 400, ContentType = "text/plain", Body = "Neplatné XML: " + e.Message }; }
            var text = new StringBuilder(doc.Root.Name.LocalName).Append('\n');
            foreach (var e in doc.Root.Descendants().Where(d => !d.HasElements))
                text.Append(string.Join("/", e.AncestorsAndSelf().Reverse().Skip(1).Select(a => a.Name.LocalName))).Append(": ").Append(e.Value).Append('\n');
            return new Response { ContentType = "text/plain", Body = text.ToString() };
        }
    }
}
