/*
 * Builds the XML request body for fetching a token from whichever licence data the client has, and
 * converts an XDocument into an XmlDocument that starts with a UTF-8 declaration. TokenRequestXml
 * picks exactly one identity block by fixed precedence, then always appends a serverId element.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

namespace raldezo.Tokeny
{
    internal static class DocumentBuilder
    {
        /// <summary>
        /// Trace switch named after TokenService, so it shares that type's configuration key, and
        /// it is on by default ("1").
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(
            typeof(TokenService).Name.ToLowerInvariant(),
            string.Format(@"Protokoluje rozhranni {0}", typeof(TokenService)), "1");

        public static XDocument TokenRequestXml(ClientRaw inner, bool productionServer)
        {
            var doc = new XDocument(
                new XElement("data"));

            // Serial and Licence are used only as a pair: with Serial "A" and an empty Licence,
            // the code falls through and uses LsmClid if set, otherwise SapId.
            if (!string.IsNullOrEmpty(inner.Serial) && !string.IsNullOrEmpty(inner.Licence))
            {
                doc.Root.Add(
                    new XElement("asw",
                        new XElement("serial", inner.Serial),
                        new XElement("key", inner.Licence)
                    ));
            }
            else if (!string.IsNullOrEmpty(inner.LsmClid))
            {
                doc.Root.Add(new XElement(
                    "lsm",
                    new XElement("lsmClid", inner.LsmClid)));
            }
            else if (!string.IsNullOrEmpty(inner.SapId))
            {
                doc.Root.Add(
                    new XElement(
                        "sapId",
                        inner.SapId
                    ));
            }
            else
            {
                // No identity was supplied, so the failure is traced and the request is never
                // built.
                Trace.WriteLineIf(ssIntf.Enabled,
                    $"[{ssIntf.DisplayName}]|*GetToken|{DateTime.Now:o}|MakeQuery");
                throw new ArgumentException(
                    @"Chybějící údaje o licenci.",
                    new Exception(
                        "Nejsou zadány některé z požadovaných údajů pro získání tokenu (Serial+Key, LsmClid, SapId)"));
            }

            var serverIdConfig = ConfigurationManager.AppSettings["nccServerId"];
            // A configured nccServerId value always wins; only when it is absent does the
            // productionServer flag choose between "3" and "-3".
            doc.Root.Add(new XElement("serverId", serverIdConfig ?? (productionServer ? "3" : "-3")));

            return doc;
        }

        /// <summary>
        /// The declaration is created before loading but inserted only after the root element
        /// exists, so the result is the declaration followed by the root.
        /// </summary>
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            // A null resolver stops the load from resolving external resources.
            var xmlDocument = new XmlDocument {XmlResolver = null};
            var declaration = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            using (var nodeReader = xDocument.CreateReader())
            {
                xmlDocument.Load(nodeReader);
                var root = xmlDocument.DocumentElement;
                xmlDocument.InsertBefore(declaration, root);
            }

            return xmlDocument;
        }
    }
}
