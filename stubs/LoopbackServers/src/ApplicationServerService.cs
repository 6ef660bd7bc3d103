// Stands in for the program's application server ("cgmserver") as 017 (raldezo) calls it over HTTPS:
// - the SOAP service IAuth at /servercore/Auth (namespace http://cz.valvivex.com/, SOAP 1.1 as WCF's basic binding
//   sends it): AisGetInfoByUrl, AisGetInfoById, AisSubscribe, AisInitModule, AisStart, GetCert, Logout,
//   AisBackupInit/GetStatus/Cancel/GetManifest, LdapLogin/LdapList/LdapLookup;
// - REST: GET servercore/G2/GetAisList, POST servercore/warmup/waitservicesstatus|restartservices|restartsubservices
//   (after a restart one more service runs at each status question), the ncc paths (token get/validate,
//   customer-data, cgmsvet-api-mail), the update pages (/upgrade/...), the SOAP Ping of the server modules and any other
//   POST of an XML document (a document the server renders: answered with the text of the posted document).
// - backup and restore jobs (AisBackupInit with function backup/restore, AisBackupGetStatus giving the job's log from
//   an offset and its end at the second question, AisBackupCancel): a backup packs the database's data with its manifest
//   into a 7z archive it builds (stored files) served at GET/DELETE backup/{id}.7z; a restore takes the archive
//   uploaded by PUT restore/{id}.7z;
// - servercore/G2/G2Invoke/{dbid}: the function PatientScan1 that the assist's patient scans call (the patients'
//   records below, by table);
// - the credential vault at servercore/alcatraz/ (save/load/delete credentials, for the practice and for a user; targets).
// It keeps what it is sent: the practice databases subscribed by (AIS type, AIS URL) with their DBID, the modules
// initialised in each, the e-mails sent and the vault's credentials (their passwords encrypted by the client). The deployment it reports (the "deploy" part of the manifest) is its own
// installation list below. It is no licence server: AisStart (which hands the server the host's serial and key), the
// token service and the update pages (signed in with the licence) always refuse; token validation answers INVALID.
// Behind the Ldap* operations stands a small directory of users (below): LdapList finds them by a part of the name or
// e-mail, LdapLookup by their GUID; it keeps no passwords, so logins are not valid. GetCert gives the server's own
// certificate (the client encrypts the password of a login for it).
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
        // the backup and restore jobs (by job id) and their archives: made by a backup, uploaded for a restore
        readonly Dictionary<Guid, BackupJob> jobs = new Dictionary<Guid, BackupJob>();
        readonly Dictionary<string, byte[]> archives = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        class BackupJob
        {
            public string Function, Type, DbId;
            public int Polls;
            public bool? Done;
            public readonly List<string> Log = new List<string>();
        }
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
            if (path.StartsWith("/servercore/G2/G2Invoke/", StringComparison.OrdinalIgnoreCase))
                return G2Invoke(path.Substring("/servercore/G2/G2Invoke/".Length), request);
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
            var archive = Regex.Match(path, @"^/(backup|restore)/([0-9a-fA-F]{32})\.7z$");
            if (archive.Success)
                return Archive(request.Method, archive.Groups[1].Value + "/" + archive.Groups[2].Value.ToLowerInvariant(), request.Data);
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
                        return Reply(name, ServerCertificate(), new XElement(C + "ServerPort", Port));
                    case "Logout":
                        return Reply(name);
                    case "LdapLogin":
                        return Reply(name, new XElement(C + "LdapLoginResult", new XElement(C + "IsValid", "false"),
                            new XElement(C + "SessionId", ""), new XElement(C + "Trace", InvalidLogin)), Nil("AuthInfo"));
                    case "LdapLookup":
                        {
                            var user = Users.FirstOrDefault(u => ParseGuid(u[0]) == ParseGuid(P("Guid")));
                            return Reply(name, new XElement(C + "LdapLookupResult", new XElement(C + "IsSucessful", Bool(user != null)),
                                new XElement(C + "Trace", user == null ? "Uživatel nenalezen." : "")), user == null ? Nil("AuthInfo") : AuthInfo("AuthInfo", user));
                        }
                    case "LdapList":
                        {
                            string filter = P("Filter") ?? "";
                            int.TryParse(P("Count"), out int count);
                            var found = Users.Where(u => (u[1] + " " + u[2] + " " + u[3]).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0).Take(count);
                            return Reply(name, new XElement(C + "LdapListResult", new XElement(C + "Trace", "")),
                                new XElement(C + "AuthInfos", found.Select(u => AuthInfo("AuthInfo", u))));
                        }
                    case "AisBackupInit":
                        {
                            var job = new BackupJob { Function = P("function"), Type = P("backupType"), DbId = P("dbid") };
                            jobs[ParseGuid(P("JobId"))] = job;
                            job.Log.Add("Úloha " + job.Function + " (" + job.Type + ") přijata.");
                            return Reply(name);
                        }
                    case "AisBackupGetStatus":
                        {
                            var id = ParseGuid(P("JobId"));
                            if (!jobs.TryGetValue(id, out var job))
                                return Fault("s:Client", "Úloha " + P("JobId") + " neexistuje.");
                            if (job.Done == null && ++job.Polls >= 2)
                                Finish(id, job);
                            int offset = int.TryParse(P("offset"), out int o) ? o : 0, limit = int.TryParse(P("limit"), out int l) ? l : int.MaxValue;
                            return Reply(name, job.Done.HasValue ? Bool(job.Done.Value) : (object)new XAttribute(Xsi + "nil", "true"),
                                new XElement(C + "progress", string.Join("\n", job.Log.Skip(offset).Take(limit))));
                        }
                    case "AisBackupCancel":
                        {
                            if (jobs.TryGetValue(ParseGuid(P("JobId")), out var job) && job.Done == null)
                            {
                                job.Log.Add("Úloha zrušena.");
                                job.Done = false;
                            }
                            return Reply(name);
                        }
                    case "AisBackupGetManifest":
                        return Reply(name, new XElement(C + "BackupManifest", Manifest(null, null, null)));
                    default:
                        return Fault("s:Client", "Neznámá operace " + name + ".");
                }
            }
        }

        const string InvalidLogin = "Uživatelské jméno nebo heslo není platné.";

        // The directory's users: GUID, first name, last name, e-mail.
        static readonly string[][] Users =
        {
            new[] { "5d0c8a0e-2b7f-4c1e-9a44-0f6d3b1c2a01", "Jana", "Nováková", "jana.novakova@ordinace.example" },
            new[] { "9b3e1f52-6c0d-4a7b-8e15-2d4f6a7b8c02", "Petr", "Novotný", "petr.novotny@ordinace.example" },
            new[] { "c41a7d93-0e2b-4f6c-b3d8-5e9f0a1b2c03", "Marie", "Svobodová", "marie.svobodova@ordinace.example" },
        };

        static XElement AuthInfo(string element, string[] user) => new XElement(C + element,
            new XElement(C + "Email", user[3]), new XElement(C + "FirstName", user[1]), new XElement(C + "FullName", user[1] + " " + user[2]),
            new XElement(C + "Guid", user[0]), new XElement(C + "LastName", user[2]));

        static string ServerCertificate()
        {
            string pfx = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PFX");
            if (string.IsNullOrEmpty(pfx))
                pfx = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "loopback-https", "server.pfx");
            var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx,
                Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PASSWORD") ?? "loopback");
            return Convert.ToBase64String(certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert));
        }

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

        /// <summary>
        /// Ends a job at its second status question. A backup packs the database's data (its manifest as the server holds
        /// it) with the archive's manifest into backup/{id}.7z; a restore takes the archive uploaded to restore/{id}.7z.
        /// </summary>
        void Finish(Guid id, BackupJob job)
        {
            string key = (job.Function == "restore" ? "restore/" : "backup/") + id.ToString("N");
            var db = databases.FirstOrDefault(d => d.Id == ParseGuid(job.DbId));
            if (job.Function == "backup")
            {
                if (db == null && !string.Equals(job.Type, "ServerConfig", StringComparison.OrdinalIgnoreCase))
                {
                    job.Log.Add("Databáze " + job.DbId + " neexistuje.");
                    job.Done = false;
                    return;
                }
                var manifest = new XElement("manifest", new XAttribute("backupType", job.Type ?? ""), new XAttribute("dbid", db?.Id.ToString() ?? ""),
                    db == null ? null : new XElement("database", new XAttribute("name", db.Name), new XAttribute("aisType", db.AisType), new XAttribute("aisUrl", db.AisUrl)));
                string data = Manifest(db, db?.AisType, db?.AisUrl).ToString();
                job.Log.Add("Záloha " + (db?.Name ?? "konfigurace serveru") + ": " + Encoding.UTF8.GetByteCount(data) + " B dat.");
                archives[key] = SevenZip.Pack(new[] { "manifest.xml", (db?.Name ?? "serverconfig") + ".xml" },
                    new[] { Encoding.UTF8.GetBytes(manifest.ToString()), Encoding.UTF8.GetBytes(data) });
                job.Log.Add("Archiv " + key + ".7z vytvořen (" + archives[key].Length + " B).");
                job.Done = true;
            }
            else if (!archives.TryGetValue(key, out byte[] uploaded) || !SevenZip.IsArchive(uploaded))
            {
                job.Log.Add("Archiv " + key + ".7z nebyl nahrán nebo není 7z.");
                job.Done = false;
            }
            else
            {
                job.Log.Add("Obnova " + (db?.Name ?? job.DbId) + " z archivu " + key + ".7z (" + uploaded.Length + " B) dokončena.");
                archives.Remove(key);
                job.Done = true;
            }
        }

        Response Archive(string method, string key, byte[] data)
        {
            Console.WriteLine("appserver: " + method + " " + key + ".7z");
            lock (sync)
            {
                switch (method)
                {
                    case "GET":
                        return archives.TryGetValue(key, out byte[] archive)
                            ? new Response { ContentType = "application/x-7z-compressed", Data = archive }
                            : new Response { Status = 404, ContentType = "text/plain", Body = "Not found: " + key };
                    case "PUT":
                        archives[key] = data ?? new byte[0];
                        return new Response { Status = 201, ContentType = "text/plain", Body = "" };
                    case "DELETE":
                        return archives.Remove(key) ? new Response { ContentType = "text/plain" } : new Response { Status = 404, ContentType = "text/plain", Body = "Not found: " + key };
                    default:
                        return new Response { Status = 405, ContentType = "text/plain", Body = method };
                }
            }
        }

        /// <summary> A 7z archive of whole files stored as they are (the "copy" coder), with their CRCs. </summary>
        static class SevenZip
        {
            static readonly byte[] Signature = { (byte)'7', (byte)'z', 0xBC, 0xAF, 0x27, 0x1C };

            public static bool IsArchive(byte[] data) => data.Length > 32 && data.Take(6).SequenceEqual(Signature);

            public static byte[] Pack(string[] names, byte[][] files)
            {
                var header = new System.IO.MemoryStream();
                void B(int b) => header.WriteByte((byte)b);
                void N(long n)
                {
                    if (n < 0x80) { B((int)n); return; }
                    B(0xFF);
                    header.Write(BitConverter.GetBytes(n), 0, 8);
                }
                long total = files.Sum(f => (long)f.Length);
                B(0x01); B(0x04);                                   // header, main streams
                B(0x06); N(0); N(1); B(0x09); N(total); B(0x00);    // pack info: one packed stream
                B(0x07); B(0x0B); N(1); B(0x00); N(1); B(0x01); B(0x00); B(0x0C); N(total); B(0x00); // one folder, copy coder
                B(0x08); B(0x0D); N(files.Length); B(0x09);         // substreams: the files
                foreach (var f in files.Take(files.Length - 1))
                    N(f.Length);
                B(0x0A); B(0x01);
                foreach (var f in files)
                    header.Write(BitConverter.GetBytes(Crc(f, 0, f.Length)), 0, 4);
                B(0x00); B(0x00);
                var nameBytes = names.SelectMany(n => Encoding.Unicode.GetBytes(n + "\0")).ToArray();
                B(0x05); N(files.Length); B(0x11); N(nameBytes.Length + 1); B(0x00); header.Write(nameBytes, 0, nameBytes.Length); B(0x00);
                B(0x00);
                byte[] h = header.ToArray();
                var start = new byte[32];
                Array.Copy(Signature, start, 6);
                start[7] = 4;
                Array.Copy(BitConverter.GetBytes(total), 0, start, 12, 8);
                Array.Copy(BitConverter.GetBytes((long)h.Length), 0, start, 20, 8);
                Array.Copy(BitConverter.GetBytes(Crc(h, 0, h.Length)), 0, start, 28, 4);
                Array.Copy(BitConverter.GetBytes(Crc(start, 12, 20)), 0, start, 8, 4);
                return start.Concat(files.SelectMany(f => f)).Concat(h).ToArray();
            }

            static uint Crc(byte[] data, int offset, int count)
            {
                uint crc = 0xFFFFFFFF;
                for (int i = offset; i < offset + count; i++)
                {
                    crc ^= data[i];
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                return ~crc;
            }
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

        // The patients' records the practice databases hold for the assist's scans: by patient id, then by table.
        static readonly Dictionary<string, Dictionary<string, string[]>> PatientRecords = new Dictionary<string, Dictionary<string, string[]>>
        {
            ["7001011234"] = new Dictionary<string, string[]>
            {
                ["vysetreni"] = new[]
                {
                    "{\"id\":\"1\",\"created\":\"20240112093000000\",\"diagnosis\":\"J06.9\"}",
                    "{\"id\":\"2\",\"created\":\"20240305101500000\",\"diagnosis\":\"I10\"}",
                },
                ["leky"] = new[] { "{\"id\":\"5\",\"created\":\"20240305102000000\",\"atc\":\"C09AA05\"}" },
            },
        };

        /// <summary>
        /// The server's functions on a practice database (POST servercore/G2/G2Invoke/{dbid}, {"func":..,"input":..}):
        /// PatientScan1 answers the rows of the scanned table (input.scan.sqlfrom) for the patient (input.scan.patientid[0]).
        /// </summary>
        Response G2Invoke(string dbid, Request request)
        {
            lock (sync)
            {
                if (!databases.Any(d => d.Id == ParseGuid(dbid)))
                    return new Response { Status = 404, Body = "{\"moduleErrorCode\":\"2\",\"message\":" + Json("Databáze " + dbid + " neexistuje.") + "}" };
            }
            string Member(string pattern) { var m = Regex.Match(request.Body ?? "", pattern); return m.Success ? Unescape(m.Groups[1].Value) : null; }
            string func = Member("\"func\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
            if (func != "PatientScan1")
                return new Response { Status = 400, Body = "{\"moduleErrorCode\":\"1\",\"message\":" + Json("Neznámá funkce " + func + ".") + "}" };
            string table = Member("\"sqlfrom\"\\s*:\\s*\"((?:[^\"\\\\]|\\\\.)*)\"") ?? "";
            string patient = Member("\"patientid\"\\s*:\\s*\\[\\s*\"?([^\",\\]\\s]*)") ?? "";
            string[] rows = PatientRecords.TryGetValue(patient, out var tables) && tables.TryGetValue(table, out var found) ? found : new string[0];
            Console.WriteLine("appserver: G2Invoke " + func + " " + table + " of " + patient + ": " + rows.Length + " row(s)");
            return new Response { Body = "{\"tablename\":" + Json(table) + ",\"moduleErrorCode\":\"0\",\"rows\":[" + string.Join(",", rows) + "]}" };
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
