// Stands in for the social-security authority's B2B SOAP services (the sick-leave DPN and sickness-insurance NP
// interfaces that 021 calls: POST <server>/B2B/ with SOAPAction "<interface>-v1", or relayed by the company server's
// eneschopenka/ app, see EneschopenkaServerService). Plain HTTP on 127.0.0.1:18460, path /B2B/...
// It checks what it is sent and answers from it: the SOAPAction must name the interface of the body's root element
// (urn:cz:isvs:cssz:schemas:<interface>:v1), a ds:Signature present must verify against the certificate in its KeyInfo,
// a submission (Ikre*PripravPodani*) must be signed; a request that fails these gets a SOAP Fault (HTTP 500).
// Accepted submissions are kept in memory; the queries, employer-ID (ICPE) management and notifications answer from them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace LoopbackServers
{
    public class CsszB2BService : HttpLoopbackService
    {
        public override string Name => "cssz";
        public override int DefaultPort => 18460;

        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string DsNs = "http://www.w3.org/2000/09/xmldsig#";

        class Podani
        {
            public string IdPodani, TypPodani, Icpe, Rc, CisloRozhodnuti, Jec;
            public DateTime DatumPrijeti;
            public XElement Data;
        }

        class Notifikace
        {
            public string Id, Icpe, IdPodani, Typ;
            public bool Potvrzena;
        }

        readonly object sync = new object();
        readonly List<Podani> podani = new List<Podani>();
        readonly List<Notifikace> notifikace = new List<Notifikace>();
        readonly Dictionary<string, bool> icpes = new Dictionary<string, bool>();
        int counter;

        /// <summary>The submissions accepted so far (for the tests of the callers).</summary>
        public int AcceptedCount { get { lock (sync) return podani.Count; } }

        protected override void Handle(HttpListenerContext context)
        {
            string body = Body(context.Request);
            var doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
            try { doc.LoadXml(body); }
            catch (XmlException e) { Fault(context, "soapenv:Client", "Požadavek není platné XML: " + e.Message); return; }

            var nsm = new XmlNamespaceManager(doc.NameTable);
            nsm.AddNamespace("s", Soap.NamespaceName);
            var root = doc.SelectSingleNode("/s:Envelope/s:Body/*", nsm) as XmlElement;
            if (root == null) { Fault(context, "soapenv:Client", "Požadavek nemá SOAP Body."); return; }

            var match = Regex.Match(root.NamespaceURI, @"^urn:cz:isvs:cssz:schemas:(\w+):v(\d+)$");
            string action = (context.Request.Headers["SOAPAction"] ?? "").Trim('"');
            if (!match.Success || action != match.Groups[1].Value + "-v" + match.Groups[2].Value)
            {
                Fault(context, "soapenv:Client", $"SOAPAction '{action}' neodpovídá službě {root.LocalName} ({root.NamespaceURI}).");
                return;
            }

            var signature = doc.GetElementsByTagName("Signature", DsNs).OfType<XmlElement>().FirstOrDefault();
            if (signature != null && !Verify(doc, signature, out string why))
            {
                Fault(context, "soapenv:Client", "Elektronický podpis není platný: " + why);
                return;
            }
            string service = root.LocalName;
            if (service.Contains("PripravPodani") && signature == null)
            {
                Fault(context, "soapenv:Client", "Podání není elektronicky podepsáno.");
                return;
            }

            var request = XElement.Parse(root.OuterXml);
            XNamespace ns = root.NamespaceURI;
            XElement data;
            string aplikacni = "OK", popis = null, jec = null;
            lock (sync)
                data = Answer(service, request, ref aplikacni, ref popis, ref jec);

            string pozadavekId = "POZ-" + Interlocked.Increment(ref counter);
            var status = new XElement(ns + "AplikacniStatus", new XElement(ns + "VysledekKod", aplikacni));
            if (popis != null)
                status.Add(new XElement(ns + "VysledekDetail",
                    new XElement(ns + (aplikacni == "VAROVANI" ? "VarovaniSubKod" : "ChybaSubKod"), aplikacni == "VAROVANI" ? "W001" : "E001"),
                    new XElement(ns + "Popis", popis)));
            var answer = new XElement(ns + OdpovedName(service),
                new XElement(ns + "OdpovedHlavicka",
                    new XElement(ns + "KodSluzby", Value(request, "KodSluzby") ?? service),
                    new XElement(ns + "OdpovedInfo",
                        new XElement(ns + "Status", new XElement(ns + "VysledekKod", "OK")),
                        new XElement(ns + "PozadavekId", pozadavekId),
                        new XElement(ns + "OdpovedId", "ODP-" + Interlocked.Increment(ref counter))),
                    jec == null ? null : new XElement(ns + "JednotneEvidencniCislo", jec),
                    Copy(request, "KlientInfo", ns)),
                status,
                data == null ? null : Renamespace(data, ns));
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap), new XElement(Soap + "Body", answer));
            Reply(context, 200, envelope.ToString(SaveOptions.DisableFormatting), "text/xml");
        }

        /// <summary>The name of the answer's root: the request's root + "Odpoved"; the submission lists share one.</summary>
        static string OdpovedName(string service) =>
            Regex.IsMatch(service, "^Ikre(Dpn|Np)VratPodani(Pripadu|DleRc|DleIcpe|DleCislaRozhodnuti)$")
                ? Regex.Replace(service, "(Pripadu|DleRc|DleIcpe|DleCislaRozhodnuti)$", "") + "Odpoved"
                : service + "Odpoved";

        XElement Answer(string service, XElement request, ref string aplikacni, ref string popis, ref string jec)
        {
            var pozadavek = request.Elements().FirstOrDefault(e => e.Name.LocalName == "PozadavekData");
            string icpe = Value(pozadavek, "Icpe"), rc = Value(pozadavek, "RodneCislo") ?? Value(pozadavek, "Rc");
            string cisloRozhodnuti = Value(pozadavek, "CisloRozhodnuti");
            XName n(string local) => local;

            if (service.Contains("PripravPodani"))
            {
                if (icpe != null && icpes.TryGetValue(icpe, out bool valid) && !valid)
                {
                    aplikacni = "CHYBA";
                    popis = $"IČPE {icpe} není platné.";
                    return null;
                }
                var p = new Podani
                {
                    IdPodani = (100000 + podani.Count + 1).ToString(),
                    TypPodani = Regex.Replace(service, "^Ikre(Dpn|Np)PripravPodani", "").ToUpperInvariant(),
                    Icpe = icpe, Rc = rc, DatumPrijeti = DateTime.Now,
                    CisloRozhodnuti = cisloRozhodnuti ?? "E" + (10000000 + podani.Count + 1),
                    Data = pozadavek
                };
                p.Jec = "JEC" + p.IdPodani;
                jec = p.Jec;
                podani.Add(p);
                notifikace.Add(new Notifikace { Id = (500 + notifikace.Count + 1).ToString(), Icpe = icpe, IdPodani = p.IdPodani, Typ = service.StartsWith("IkreNp") ? "NotifikaceNp" : "Notifikace" });
                if (rc == null)
                {
                    aplikacni = "VAROVANI";
                    popis = "Podání neobsahuje rodné číslo pojištěnce.";
                }
                return new XElement(n("OdpovedData"), new XElement(n("IdPodani"), p.IdPodani), new XElement(n("CisloRozhodnuti"), p.CisloRozhodnuti),
                    new XElement(n("StavPodani"), "PRIJATO"));
            }
            switch (Regex.Replace(service, "^Ikre(Dpn|Np)", ""))
            {
                case "TestService":
                    return new XElement(n("OdpovedData"), new XElement(n("Cas"), DateTime.Now.ToString("s")));
                case "VytvorIcpe":
                    {
                        string nove = (icpe ?? "1234") + (icpes.Count + 1).ToString("D4");
                        icpes[nove] = true;
                        return new XElement(n("OdpovedData"), new XElement(n("Icpe"), nove));
                    }
                case "VratIcpe":
                    return new XElement(n("OdpovedData"), icpes.Select(i => new XElement(n("IcpeInfo"), new XElement(n("Icpe"), i.Key), new XElement(n("Platne"), i.Value ? "A" : "N"))));
                case "ZneplatniIcpe":
                    if (icpe == null || !icpes.ContainsKey(icpe)) { aplikacni = "CHYBA"; popis = $"IČPE {icpe} neexistuje."; return null; }
                    icpes[icpe] = false;
                    return new XElement(n("OdpovedData"), new XElement(n("Icpe"), icpe), new XElement(n("Platne"), "N"));
                case "VratNotifikace":
                    return new XElement(n("OdpovedData"), notifikace.Where(x => !x.Potvrzena && (icpe == null || x.Icpe == icpe))
                        .Select(x => new XElement(n(x.Typ), new XElement(n("NotifikaceId"), x.Id), new XElement(n("Icpe"), x.Icpe), new XElement(n("IdPodani"), x.IdPodani))));
                case "PotvrdNotifikace":
                    {
                        var ids = pozadavek?.Descendants().Where(e => e.Name.LocalName == "NotifikaceId").Select(e => e.Value).ToList() ?? new List<string>();
                        var confirmed = notifikace.Where(x => ids.Contains(x.Id)).ToList();
                        confirmed.ForEach(x => x.Potvrzena = true);
                        if (confirmed.Count < ids.Count) { aplikacni = "VAROVANI"; popis = "Některé notifikace nebyly nalezeny."; }
                        return new XElement(n("OdpovedData"), confirmed.Select(x => new XElement(n("NotifikaceId"), x.Id)));
                    }
                case "VratAdresuPojistence":
                    return new XElement(n("OdpovedData"), new XElement(n("RodneCislo"), rc), new XElement(n("Adresa"),
                        new XElement(n("Obec"), "Praha"), new XElement(n("Ulice"), "Křížová"), new XElement(n("CisloDomovni"), rc?.Substring(Math.Max(0, rc.Length - 3)) ?? "1"), new XElement(n("Psc"), "15000")));
                case "VratZamestnavatelePojistence":
                    return new XElement(n("OdpovedData"), new XElement(n("RodneCislo"), rc),
                        podani.Where(x => x.Rc == rc && x.Icpe != null).Select(x => x.Icpe).Distinct().Select(i => new XElement(n("Zamestnavatel"), new XElement(n("Icpe"), i))));
            }
            // the queries over submissions and cases
            var found = podani.Where(x => (icpe == null || x.Icpe == icpe) && (rc == null || x.Rc == rc) && (cisloRozhodnuti == null || x.CisloRozhodnuti == cisloRozhodnuti)).ToList();
            string idPodani = Value(pozadavek, "IdPodani");
            if (idPodani != null)
                found = podani.Where(x => x.IdPodani == idPodani).ToList();
            if (found.Count == 0)
            {
                aplikacni = "VAROVANI";
                popis = "Nenalezen žádný záznam.";
            }
            string druh = service.StartsWith("IkreNp") ? "Np" : "Dpn";
            if (service.Contains("DetailPodani"))
                return new XElement(n("OdpovedData"), found.Select(x => new XElement(n("DetailPodani" + druh), PodaniElements(x, n), new XElement(n("Data"), x.Data?.Elements()))));
            if (service.Contains("VratPodani"))
                return new XElement(n("OdpovedData"), new XElement(n("CelkovyPocetZaznamu"), found.Count), found.Select(x => new XElement(n("Podani" + druh), PodaniElements(x, n))));
            // VratPripady*, VratPripadDle*, VratCiziPripad*, VratDetailPripadu, VratNeukoncene*
            var pripady = found.GroupBy(x => x.CisloRozhodnuti).Select(g => new XElement(n(service.Contains("DetailPripadu") ? "DetailPripadu" + druh : "Pripad" + druh),
                new XElement(n("CisloRozhodnuti"), g.Key), new XElement(n("RodneCislo"), g.First().Rc), new XElement(n("Icpe"), g.First().Icpe),
                new XElement(n("DatumVzniku"), g.Min(x => x.DatumPrijeti).ToString("yyyy-MM-dd")),
                new XElement(n("Ukonceno"), g.Any(x => x.TypPodani.StartsWith("RDPN3") || x.TypPodani == "PTDPN") ? "A" : "N"),
                service.Contains("DetailPripadu") ? new XElement(n("Pojistenec"), new XElement(n("RodneCislo"), g.First().Rc)) : null,
                // the case's data: what its first submission said about the incapacity
                service.Contains("DetailPripadu") ? new XElement(n("PracovniNeschopnost"), g.First().Data?.Elements().FirstOrDefault()?.Elements()
                    .Where(e => e.Name.LocalName != "RodneCislo" && e.Name.LocalName != "Icpe")) : null));
            if (service.Contains("Neukoncene"))
                pripady = pripady.Where(p => p.Element(n("Ukonceno")).Value == "N");
            return new XElement(n("OdpovedData"), pripady, new XElement(n("CelkovyPocetZaznamu"), found.Count));
        }

        static IEnumerable<XElement> PodaniElements(Podani x, Func<string, XName> n) => new[]
        {
            new XElement(n("IdPodani"), x.IdPodani), new XElement(n("TypPodani"), x.TypPodani), new XElement(n("StavPodani"), "PRIJATO"),
            new XElement(n("DatumPrijeti"), x.DatumPrijeti.ToString("yyyy-MM-dd'T'HH:mm:ss")), new XElement(n("CisloRozhodnuti"), x.CisloRozhodnuti),
            new XElement(n("Icpe"), x.Icpe), new XElement(n("RodneCislo"), x.Rc)
        };

        static bool Verify(XmlDocument doc, XmlElement signature, out string why)
        {
            why = null;
            try
            {
                // SignedInfo is canonicalized (inclusive C14N) in its document context: the namespaces in scope from
                // the Signature's ancestors belong to it. Declared on it, they are also seen by a verifier (Mono's)
                // that canonicalizes SignedInfo on its own; the references do not cover the Signature element.
                var signedInfo = signature.GetElementsByTagName("SignedInfo", DsNs).OfType<XmlElement>().FirstOrDefault();
                for (XmlNode ancestor = signature.ParentNode; signedInfo != null && ancestor is XmlElement element; ancestor = ancestor.ParentNode)
                    foreach (XmlAttribute attribute in element.Attributes)
                        if ((attribute.Prefix == "xmlns" || attribute.Name == "xmlns") && !signedInfo.HasAttribute(attribute.Name))
                            signedInfo.SetAttribute(attribute.Name, attribute.Value);
                var signed = new SignedXml(doc);
                signed.LoadXml(signature);
                var certificate = signed.KeyInfo.OfType<KeyInfoX509Data>().SelectMany(d => d.Certificates.Cast<System.Security.Cryptography.X509Certificates.X509Certificate2>()).FirstOrDefault();
                if (certificate == null) { why = "chybí certifikát podepisujícího"; return false; }
                if (!signed.CheckSignature(certificate, true)) { why = "podpis nebo otisk dat nesouhlasí"; return false; }
                return true;
            }
            catch (Exception e)
            {
                why = e.Message;
                return false;
            }
        }

        static string Value(XElement e, string local) => e?.Descendants().FirstOrDefault(d => d.Name.LocalName == local)?.Value;

        static XElement Copy(XElement request, string local, XNamespace ns)
        {
            var e = request.Descendants().FirstOrDefault(d => d.Name.LocalName == local);
            return e == null ? null : Renamespace(e, ns);
        }

        static XElement Renamespace(XElement e, XNamespace ns) =>
            new XElement(ns + e.Name.LocalName, e.Attributes().Where(a => !a.IsNamespaceDeclaration), e.Nodes().Select(x => x is XElement c ? Renamespace(c, ns) : x));

        static void Fault(HttpListenerContext context, string code, string message)
        {
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soapenv", Soap),
                new XElement(Soap + "Body", new XElement(Soap + "Fault", new XElement("faultcode", code), new XElement("faultstring", message))));
            Reply(context, 500, envelope.ToString(SaveOptions.DisableFormatting), "text/xml");
        }
    }
}
