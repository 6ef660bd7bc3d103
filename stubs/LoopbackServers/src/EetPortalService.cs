// Stand-in for the tax authority's sales-registration portal (EET, SOAP service "EETServiceSOAP/v4"), which 004's
// sending queue (TrzbaTask) calls; the real playground and production portals can't be reached from here.
// It reads the signed v4 Trzba envelope, checks its WS-Security signature against the certificate in its
// BinarySecurityToken, the required attributes and their formats as the portal's schema has them (an amount with exactly
// two decimals, a date-time in whole seconds with its time-zone offset), and answers Odpoved as the portal does:
//   - Potvrzeni with a confirmation code (pok) computed from the signed Data and the message id, and dat_prij;
//   - Chyba kod 0 (dat_odmit) for a request in verification mode (overeni) that passes the checks;
//   - Chyba kod 4 for a missing or invalid signature, kod 3 for a missing or malformed attribute;
//   - Varovani kod 1 when the taxpayer's EIC is not the certificate's subject, kod 2 when the mandating EIC is malformed;
//   - a SOAP fault (HTTP 500) for a request that is no SOAP Trzba envelope.
// Paths starting with /pg/ play the playground: its answers carry test="true".
using System;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace LoopbackServers
{
    public class EetPortalService : HttpLoopbackService
    {
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string EetNs = "http://fs.gov.cz/eet/schema/v4";
        const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        const string WsuNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        public override string Name => "eet-portal";
        public override int DefaultPort => 18400;

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Reply(context, 405, "POST a SOAP Trzba envelope", "text/plain");
                return;
            }
            bool test = context.Request.Url.AbsolutePath.StartsWith("/pg/", StringComparison.OrdinalIgnoreCase);

            var document = new XmlDocument { PreserveWhitespace = true };
            try
            {
                document.LoadXml(Body(context.Request));
            }
            catch (XmlException e)
            {
                Reply(context, 500, Fault("soap:Client", "Request is no XML: " + e.Message), "text/xml");
                return;
            }
            var ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("soap", SoapNs);
            ns.AddNamespace("eet", EetNs);
            ns.AddNamespace("wsse", WsseNs);
            ns.AddNamespace("ds", DsNs);
            var trzba = document.SelectSingleNode("/soap:Envelope/soap:Body/eet:Trzba", ns) as XmlElement;
            if (trzba == null)
            {
                Reply(context, 500, Fault("soap:Client", "The SOAP body holds no Trzba element of " + EetNs), "text/xml");
                return;
            }
            var hlavicka = trzba.SelectSingleNode("eet:Hlavicka", ns) as XmlElement;
            var data = trzba.SelectSingleNode("eet:Data", ns) as XmlElement;
            string uuid = hlavicka?.GetAttribute("uuid_zpravy") ?? "";

            X509Certificate2 certificate;
            string signatureError = CheckSignature(document, ns, out certificate);
            if (signatureError != null)
            {
                Reply(context, 200, Odpoved(uuid, null, 4, "Neplatny podpis SOAP zpravy: " + signatureError, test, null), "text/xml");
                return;
            }

            string schemaError = CheckAttributes(hlavicka, data);
            if (schemaError != null)
            {
                Reply(context, 200, Odpoved(uuid, null, 3, "XML zpravy nevyhovel kontrole XML schematu: " + schemaError, test, null), "text/xml");
                return;
            }

            var varovani = new StringBuilder();
            string eic = data.GetAttribute("eic_popl");
            string certificateEic = certificate.GetNameInfo(X509NameType.SimpleName, false);
            if (!string.Equals(eic, certificateEic, StringComparison.OrdinalIgnoreCase))
                varovani.Append(Varovani(1, "EIC poplatnika v datove zprave se neshoduje s EIC v certifikatu"));
            string poverujici = data.GetAttribute("eic_poverujiciho");
            if (poverujici.Length > 0 && !Regex.IsMatch(poverujici, "^CZ[0-9]{8,10}$"))
                varovani.Append(Varovani(2, "Chybny format EIC poverujiciho poplatnika"));

            if (hlavicka.GetAttribute("overeni") == "true" || hlavicka.GetAttribute("overeni") == "1")
            {
                Reply(context, 200, Odpoved(uuid, null, 0, "Datovou zpravu evidovane trzby v overovacim modu se podarilo zpracovat", test, varovani.ToString()), "text/xml");
                return;
            }
            Reply(context, 200, Odpoved(uuid, ComputePok(uuid, data), 0, null, test, varovani.ToString()), "text/xml");
        }

        /// <summary>The confirmation code: SHA-256 of the message id and the exclusive-canonical Data, as 8-4-4-4-12-2 hex.</summary>
        static string ComputePok(string uuid, XmlElement data)
        {
            var transform = new XmlDsigExcC14NTransform();
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.AppendChild(doc.ImportNode(data, true));
            transform.LoadInput(doc);
            byte[] canonical;
            using (var stream = (System.IO.Stream)transform.GetOutput(typeof(System.IO.Stream)))
            using (var buffer = new System.IO.MemoryStream())
            {
                stream.CopyTo(buffer);
                canonical = buffer.ToArray();
            }
            byte[] hash;
            using (var sha = SHA256.Create())
            {
                var input = Encoding.UTF8.GetBytes(uuid + "|");
                sha.TransformBlock(input, 0, input.Length, null, 0);
                sha.TransformFinalBlock(canonical, 0, canonical.Length);
                hash = sha.Hash;
            }
            string hex = BitConverter.ToString(hash, 0, 17).Replace("-", "").ToLowerInvariant();
            return $"{hex.Substring(0, 8)}-{hex.Substring(8, 4)}-{hex.Substring(12, 4)}-{hex.Substring(16, 4)}-{hex.Substring(20, 12)}-{hex.Substring(32, 2)}";
        }

        static string CheckSignature(XmlDocument document, XmlNamespaceManager ns, out X509Certificate2 certificate)
        {
            certificate = null;
            var signature = document.SelectSingleNode("/soap:Envelope/soap:Header/wsse:Security/ds:Signature", ns) as XmlElement;
            if (signature == null) return "the message is not signed";
            var token = document.SelectSingleNode("/soap:Envelope/soap:Header/wsse:Security/wsse:BinarySecurityToken", ns) as XmlElement;
            if (token == null) return "no BinarySecurityToken";
            try
            {
                certificate = new X509Certificate2(Convert.FromBase64String(token.InnerText.Trim()));
            }
            catch (Exception e)
            {
                return "the BinarySecurityToken holds no certificate (" + e.Message + ")";
            }
            var body = document.SelectSingleNode("/soap:Envelope/soap:Body", ns) as XmlElement;
            var signedXml = new WsuSignedXml(document);
            signedXml.LoadXml(signature);
            bool bodySigned = false;
            foreach (Reference reference in signedXml.SignedInfo.References)
                if (reference.Uri == "#" + body.GetAttribute("Id", WsuNs)) bodySigned = true;
            if (!bodySigned) return "the Body is not signed";
            if (!signedXml.CheckSignature(certificate, true)) return "the signature does not match";
            return null;
        }

        /// <summary>The amounts of Data (the schema's amount type); celk_trzba is required, the others optional.</summary>
        static readonly string[] Amounts = { "celk_trzba", "zakl_nepodl_dph", "zakl_dan1", "dan1", "zakl_dan2", "dan2", "zakl_dan3", "dan3",
            "cest_sluz", "pouzit_zboz1", "pouzit_zboz2", "pouzit_zboz3", "urceno_cerp_zuct", "cerp_zuct" };

        static string CheckAttributes(XmlElement hlavicka, XmlElement data)
        {
            if (hlavicka == null) return "Hlavicka is missing";
            if (data == null) return "Data is missing";
            if (!Guid.TryParse(hlavicka.GetAttribute("uuid_zpravy"), out _)) return "uuid_zpravy";
            if (!IsDateTime(hlavicka.GetAttribute("dat_odesl"))) return "dat_odesl";
            if (!Regex.IsMatch(data.GetAttribute("eic_popl"), "^CZ[0-9]{8,10}$")) return "eic_popl";
            if (!int.TryParse(data.GetAttribute("id_jednotky"), NumberStyles.None, CultureInfo.InvariantCulture, out int jednotka) || jednotka < 1 || jednotka > 999999999) return "id_jednotky";
            if (!Regex.IsMatch(data.GetAttribute("id_pokl"), "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,20}$")) return "id_pokl";
            if (!Regex.IsMatch(data.GetAttribute("porad_cis"), "^[0-9a-zA-Z\\.,:;/#\\-_ ]{1,25}$")) return "porad_cis";
            if (!IsDateTime(data.GetAttribute("dat_trzby"))) return "dat_trzby";
            if (!data.HasAttribute("celk_trzba")) return "celk_trzba";
            foreach (string amount in Amounts)
                if (data.HasAttribute(amount) && !Regex.IsMatch(data.GetAttribute(amount), "^((0|-?[1-9][0-9]{0,7})\\.[0-9]{2})$")) return amount;
            return null;
        }

        static bool IsDateTime(string value)
        {
            if (!Regex.IsMatch(value, "^[0-9]{4}-[0-9]{2}-[0-9]{2}T[0-9]{2}:[0-9]{2}:[0-9]{2}(Z|[+-][0-9]{2}:[0-9]{2})$")) return false;
            try
            {
                XmlConvert.ToDateTimeOffset(value);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        static string Odpoved(string uuid, string pok, int kod, string chyba, bool test, string varovani)
        {
            var clock = DateTimeOffset.Now; // read once: dat_prij is not earlier than dat_odesl
            string now = XmlConvert.ToString(clock.AddTicks(-(clock.Ticks % TimeSpan.TicksPerSecond)));
            string testAttribute = test ? " test=\"true\"" : "";
            string item = pok != null
                ? $"<eet:Hlavicka uuid_zpravy=\"{Esc(uuid)}\" dat_prij=\"{now}\"/><eet:Potvrzeni pok=\"{pok}\"{testAttribute}/>"
                : $"<eet:Hlavicka uuid_zpravy=\"{Esc(uuid)}\" dat_odmit=\"{now}\"/><eet:Chyba kod=\"{kod}\"{testAttribute}>{Esc(chyba)}</eet:Chyba>";
            return $"<soap:Envelope xmlns:soap=\"{SoapNs}\"><soap:Header/><soap:Body><eet:Odpoved xmlns:eet=\"{EetNs}\">{item}{varovani}</eet:Odpoved></soap:Body></soap:Envelope>";
        }

        static string Varovani(int kod, string text) => $"<eet:Varovani kod_varov=\"{kod}\">{Esc(text)}</eet:Varovani>";

        static string Fault(string code, string text) =>
            $"<soap:Envelope xmlns:soap=\"{SoapNs}\"><soap:Body><soap:Fault><faultcode>{code}</faultcode><faultstring>{Esc(text)}</faultstring></soap:Fault></soap:Body></soap:Envelope>";

        static string Esc(string s) => SecurityElementEscape(s ?? "");

        static string SecurityElementEscape(string s) => s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");

        /// <summary>Finds the elements that the signature's references name by their wsu:Id.</summary>
        sealed class WsuSignedXml : SignedXml
        {
            public WsuSignedXml(XmlDocument document) : base(document) { }

            public override XmlElement GetIdElement(XmlDocument document, string idValue)
            {
                var element = base.GetIdElement(document, idValue);
                if (element != null) return element;
                var ns = new XmlNamespaceManager(document.NameTable);
                ns.AddNamespace("wsu", WsuNs);
                return document.SelectSingleNode("//*[@wsu:Id='" + idValue.Replace("'", "") + "']", ns) as XmlElement;
            }
        }
    }
}
