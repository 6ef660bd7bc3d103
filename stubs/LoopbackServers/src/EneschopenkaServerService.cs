// Stands in for the company's application server's eneschopenka/ app that 021 calls at https://<ServerName>:<ServerPort>/eneschopenka/
// (ServerName/ServerPort of the host's initialize XML). HTTPS on 127.0.0.1:18461.
// - SOAP relay: a text/xml POST to eneschopenka/<action> (server ids 3/-3) is passed on to the authority's B2B service
//   (CsszB2BService, http://127.0.0.1:18460/B2B/ or LOOPBACK_CSSZ_URL) with the SOAPAction of the body's interface;
//   the answer and its status come back as they are.
// - REST/JSON (Basic authorization required): the protocol book of submissions (ZalozProtokol, OdpovedOK, OdpovedFAIL,
//   ZablokujPodani, PocetNeodeslanych, PocetZablokovanych, PosledniOdeslani, DejPodani, DejSeznam), the offline-mode
//   notifications (ZalozNotifikaceBIS, UpravNotifikaceBIS, DejNotifikaceBIS) and KeepAlive (module version and server time).
//   Protocol states: S new/unsent, F formatted for resend, P sent, E refused by the authority, B blocked, X given up.
// - The server's certificate store at servercore/certificates/ (JSON, as valvivex.lib's ServerCertificateRepository
//   calls it): "loadservercertificates" lists the certificates imported into it, "importcertificate" takes a PKCS#12
//   file (base64) with its password (a wrong password is refused, 400). The private keys stay here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace LoopbackServers
{
    public class EneschopenkaServerService : HttpsLoopbackService
    {
        public override string Name => "eneschopenka";
        public override int DefaultPort => 18461;

        /// <summary>The module version KeepAlive reports (major 5: the version 021 requires).</summary>
        public const string Version = "5.0.3";

        readonly object sync = new object();
        readonly List<Dictionary<string, string>> protokoly = new List<Dictionary<string, string>>();
        readonly Dictionary<string, List<Dictionary<string, string>>> historie = new Dictionary<string, List<Dictionary<string, string>>>();
        readonly List<Dictionary<string, string>> notifikace = new List<Dictionary<string, string>>();
        readonly List<System.Security.Cryptography.X509Certificates.X509Certificate2> certificates = new List<System.Security.Cryptography.X509Certificates.X509Certificate2>();

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        protected override Response Handle(Request request)
        {
            string path = request.Path.TrimEnd('/');
            if (path.StartsWith("/servercore/certificates/"))
                lock (sync)
                    return CertificateStore(path.Substring("/servercore/certificates/".Length), ParseFlatObject(request.Body ?? "") ?? new Dictionary<string, string>());
            if (!path.StartsWith("/eneschopenka/"))
                return new Response { Status = 404, ContentType = "text/plain", Body = "Not found" };
            string action = path.Substring("/eneschopenka/".Length).Trim('/');
            request.Headers.TryGetValue("Content-Type", out string contentType);
            if ((contentType ?? "").StartsWith("text/xml"))
                return Relay(request);
            if (!request.Headers.TryGetValue("Authorization", out string authorization) || !authorization.StartsWith("Basic "))
                return new Response { Status = 401, ContentType = "text/plain", Body = "Unauthorized" };
            var input = ParseFlatObject(string.IsNullOrWhiteSpace(request.Body) ? "{}" : request.Body);
            if (input == null)
                return new Response { Status = 400, ContentType = "text/plain", Body = "JSON object expected" };
            lock (sync)
                return Rest(action, input);
        }

        Response Relay(Request request)
        {
            if (!request.Headers.TryGetValue("Authorization", out string authorization) || string.IsNullOrEmpty(authorization))
                return new Response { Status = 401, ContentType = "text/plain", Body = "Unauthorized" };
            string target = Environment.GetEnvironmentVariable("LOOPBACK_CSSZ_URL") ?? "http://127.0.0.1:18460/B2B/";
            var forward = (HttpWebRequest)WebRequest.Create(target);
            forward.Method = "POST";
            forward.ContentType = "text/xml; charset=utf-8";
            // The client names the app's own action (path and X-VALVIVEX-SOAPAction); the authority's SOAPAction is
            // "<interface>-v<n>" of the interface the body's root element belongs to.
            string soapAction = "";
            try
            {
                var doc = new System.Xml.XmlDocument { XmlResolver = null };
                doc.LoadXml(request.Body);
                var root = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/").OfType<System.Xml.XmlElement>()
                    .FirstOrDefault()?.ChildNodes.OfType<System.Xml.XmlElement>().FirstOrDefault();
                var match = System.Text.RegularExpressions.Regex.Match(root?.NamespaceURI ?? "", @"^urn:cz:isvs:cssz:schemas:(\w+):v(\d+)$");
                if (match.Success)
                    soapAction = "\"" + match.Groups[1].Value + "-v" + match.Groups[2].Value + "\"";
            }
            catch (System.Xml.XmlException) { }
            forward.Headers["SOAPAction"] = soapAction;
            byte[] body = Encoding.UTF8.GetBytes(request.Body);
            using (var stream = forward.GetRequestStream())
                stream.Write(body, 0, body.Length);
            HttpWebResponse answer;
            try { answer = (HttpWebResponse)forward.GetResponse(); }
            catch (WebException e) when (e.Response != null) { answer = (HttpWebResponse)e.Response; }
            using (answer)
            using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
                return new Response { Status = (int)answer.StatusCode, ContentType = "text/xml", Body = reader.ReadToEnd() };
        }

        Response Rest(string action, Dictionary<string, string> input)
        {
            input.TryGetValue("idprotokol", out string id);
            var protokol = protokoly.FirstOrDefault(p => p["idprotokol"] == id);
            switch (action)
            {
                case "KeepAlive":
                    return Object(("verze", Version), ("casovaznacka", Now()));
                case "ZalozProtokol":
                    {
                        var p = new Dictionary<string, string>(input);
                        p["idprotokol"] = (protokoly.Count + 1).ToString();
                        p["stav"] = "S";
                        p["casovaznacka"] = Now();
                        p["datumpodani"] = p["casovaznacka"];
                        protokoly.Add(p);
                        historie[p["idprotokol"]] = new List<Dictionary<string, string>>();
                        return Object(("idprotokol", p["idprotokol"]));
                    }
                case "OdpovedOK":
                case "OdpovedFAIL":
                    {
                        if (protokol == null)
                            return Missing(id);
                        input.TryGetValue("status", out string status);
                        protokol["stav"] = !string.IsNullOrEmpty(status) ? status : action == "OdpovedOK" ? "P" : "E";
                        foreach (var key in new[] { "csszevidcislo", "xmlcssz" })
                            if (input.TryGetValue(key, out string value) && value != null && value != "null")
                                protokol[key] = value;
                        protokol["posledniodeslani"] = Now();
                        historie[id].Insert(0, new Dictionary<string, string>
                        {
                            ["casovaznacka"] = Now(), ["stav"] = protokol["stav"], ["idaisuzivatel"] = input.TryGetValue("idaisuzivatel", out string u) ? u : "",
                            ["pozadavekid"] = input.TryGetValue("csszpozadavekid", out string poz) ? poz : "", ["odpovedid"] = input.TryGetValue("csszodpovedid", out string odp) ? odp : ""
                        });
                        return Object(("idprotokol", id), ("stav", protokol["stav"]));
                    }
                case "ZablokujPodani":
                    if (protokol == null)
                        return Missing(id);
                    protokol["stav"] = "B";
                    return Object(("idprotokol", id), ("stav", "B"));
                case "PocetNeodeslanych":
                    return Object(("pocetneodeslanych", protokoly.Count(p => p["stav"] == "S" || p["stav"] == "F").ToString()));
                case "PocetZablokovanych":
                    return Object(("pocetzablokovanych", protokoly.Count(p => p["stav"] == "B").ToString()));
                case "PosledniOdeslani":
                    return Object(("casovaznacka", protokoly.Where(p => p.ContainsKey("posledniodeslani")).Select(p => p["posledniodeslani"]).DefaultIfEmpty(Now()).Max()));
                case "DejPodani":
                    if (protokol == null)
                        return Missing(id);
                    return new Response { Body = ObjectJson(protokol, "historie", "[" + string.Join(",", historie[id].Select(h => ObjectJson(h))) + "]") };
                case "DejSeznam":
                    {
                        var found = protokoly.Where(p => input.All(f => f.Value == null || f.Value == "null" || Matches(p, f.Key, f.Value)));
                        return new Response { Body = "[" + string.Join(",", found.Select(p => ObjectJson(p.Where(kv => kv.Key != "xmlais" && kv.Key != "xmlcssz").ToDictionary(kv => kv.Key, kv => kv.Value)))) + "]" };
                    }
                case "ZalozNotifikaceBIS":
                    notifikace.RemoveAll(n => n["notifikaceid"] == Get(input, "notifikaceid"));
                    notifikace.Add(new Dictionary<string, string> { ["notifikaceid"] = Get(input, "notifikaceid"), ["icpe"] = Get(input, "icpe"), ["xml"] = Get(input, "xml"), ["stav"] = "N" });
                    return Object(("notifikaceid", Get(input, "notifikaceid")));
                case "UpravNotifikaceBIS":
                    {
                        var n = notifikace.FirstOrDefault(x => x["notifikaceid"] == Get(input, "notifikaceid"));
                        if (n == null)
                            return new Response { Status = 404, Body = Object(("chyba", "notifikace neexistuje")).Body };
                        foreach (var key in new[] { "xml", "stav" })
                            if (input.ContainsKey(key)) n[key] = input[key];
                        return Object(("notifikaceid", n["notifikaceid"]), ("stav", n["stav"]));
                    }
                case "DejNotifikaceBIS":
                    return new Response { Body = "[" + string.Join(",", notifikace.Where(n => input.All(f => string.IsNullOrEmpty(f.Value) || n.TryGetValue(f.Key, out string v) && v == f.Value)).Select(n => ObjectJson(n))) + "]" };
            }
            return new Response { Status = 404, ContentType = "text/plain", Body = "Unknown service " + action };
        }

        Response CertificateStore(string function, Dictionary<string, string> input)
        {
            switch (function)
            {
                case "loadservercertificates":
                    return new Response
                    {
                        Body = "[" + string.Join(",", certificates.Select(c => ObjectJson(new Dictionary<string, string>
                        {
                            ["subject"] = c.Subject, ["issuer"] = c.Issuer, ["serialnumber"] = c.SerialNumber, ["thumbprint"] = c.Thumbprint,
                            ["friendlyname"] = c.FriendlyName, ["notbefore"] = c.NotBefore.ToString("o"), ["notafter"] = c.NotAfter.ToString("o"),
                            ["keyusage"] = c.Extensions.OfType<System.Security.Cryptography.X509Certificates.X509KeyUsageExtension>().FirstOrDefault()?.KeyUsages.ToString() ?? "",
                            ["enhancedkeyusage"] = string.Join(", ", c.Extensions.OfType<System.Security.Cryptography.X509Certificates.X509EnhancedKeyUsageExtension>()
                                .SelectMany(e => e.EnhancedKeyUsages.Cast<System.Security.Cryptography.Oid>()).Select(o => o.FriendlyName ?? o.Value)),
                        }, "hasprivatekey", c.HasPrivateKey ? "true" : "false"))) + "]"
                    };
                case "importcertificate":
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 certificate;
                        try
                        {
                            string password = Get(input, "password");
                            certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(Get(input, "pkcs12") ?? ""),
                                password == "null" ? null : password, System.Security.Cryptography.X509Certificates.X509KeyStorageFlags.Exportable);
                        }
                        catch (Exception e) when (e is FormatException || e is System.Security.Cryptography.CryptographicException)
                        {
                            return new Response { Status = 400, Body = Object(("chyba", e.Message)).Body };
                        }
                        certificates.RemoveAll(c => c.Thumbprint == certificate.Thumbprint);
                        certificates.Add(certificate);
                        return Object(("storename", "My"), ("username", Environment.UserName), ("machinename", Environment.MachineName));
                    }
            }
            return new Response { Status = 404, ContentType = "text/plain", Body = "Unknown service " + function };
        }

        static string Get(Dictionary<string, string> input, string key) => input.TryGetValue(key, out string v) ? v : null;

        /// <summary>A filter of DejSeznam: the dates bound casovaznacka, the others must be equal.</summary>
        static bool Matches(Dictionary<string, string> protokol, string key, string value)
        {
            if (key == "datumod" || key == "datumdo")
            {
                var bound = DateTime.Parse(value, CultureInfo.InvariantCulture);
                var time = DateTime.Parse(protokol["casovaznacka"], CultureInfo.InvariantCulture);
                return key == "datumod" ? time >= bound.Date : time < bound.Date.AddDays(1);
            }
            return protokol.TryGetValue(key, out string v) && string.Equals(v, value, StringComparison.OrdinalIgnoreCase);
        }

        static Response Missing(string id) => new Response { Status = 404, Body = Object(("chyba", "protokol " + id + " neexistuje")).Body };

        static Response Object(params (string, string)[] members) => new Response { Body = ObjectJson(members.ToDictionary(m => m.Item1, m => m.Item2)) };

        static string ObjectJson(Dictionary<string, string> members, string rawName = null, string rawValue = null)
        {
            var parts = members.Select(m => Json(m.Key) + ":" + (m.Key == "idprotokol" && int.TryParse(m.Value, out int n) ? n.ToString() : Json(m.Value))).ToList();
            if (rawName != null)
                parts.Add(Json(rawName) + ":" + rawValue);
            return "{" + string.Join(",", parts) + "}";
        }
    }
}
