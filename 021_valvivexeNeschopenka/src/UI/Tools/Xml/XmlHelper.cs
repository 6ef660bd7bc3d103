/*
 * Extension helpers that convert, inspect and format XML across the XmlDocument and LINQ to XML
 * models. They cover namespace names, element-to-namespace maps, element depth, lowercasing names,
 * parsing and pretty-printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using valvivex.eNeschopenka.Services.CsszServiceClients;

namespace valvivex.eNeschopenka.UI.Tools.Xml
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class XmlHelper
    {

        /// <summary>
        /// Převod na retezec XML
        /// </summary>
        public static string ToStr(this System.Xml.XmlDocument value)
        {
            // Returns only the root element's markup, leaving out the declaration and any nodes
            // outside the root; a document without a root throws.
            return value.DocumentElement.OuterXml;
        }
        public static XName Xmlns(this XmlNamespaceManager value, string ident)
        {
            // The manager is not consulted: "ds" gives the name xmlns:ds in the reserved xmlns
            // namespace, which is used to declare a prefix.
            return XNamespace.Xmlns + ident;
        }
        public static XNamespace XLookupNamespace(this XmlNamespaceManager o, string prefix)
        {
            // An unknown prefix gives null, which converts to a null XNamespace.
            return o.LookupNamespace(prefix);
        }
        /// <summary>
        /// 8.5.	Strukturu Element detekujeme pomocí relace Odkaz element-namespace. Tuto relaci musíme udržovat v aplikaci dokud se nezapíší dílčí struktury do dokumentu.
        /// </summary>
        public static bool Contains(this Dictionary<XElement, XNamespace> pole, XElement element, out XNamespace nsp)
        {
            nsp = null;
            foreach (var kvp in pole)
            {
                // XElement does not overload ==, so this compares references, and a structurally
                // identical copy does not match.
                if (kvp.Key == element)
                {
                    nsp = kvp.Value;
                    return true;
                }
            }
            return false;
        }
        public static bool RootOrFirstChild(this XDocument xml, XElement element, IConsumerClient consumer)
        {
            // The root itself has no parent and yields false. With DataLevels 3, an element at
            // root/a/b is accepted; with DataLevels 2, only root/a is.
            bool result = (element.Parent != null && element.Parent == xml.Root) ||
                (consumer.Contract.DataLevels > 2 &&
                element.Parent != null && element.Parent.Parent != null && element.Parent.Parent == xml.Root);
            return result;
        }
        public static XmlDocument TagNameToLower(this XmlDocument value)
        {
            if (value == null)
                return null;
            try
            {
                XDocument xDoc = value.ToXDocument();
                xDoc.Root.Name = xDoc.Root.Name.LocalName.ToLower();
                // Elements of each descendant reaches every element below the root. Only the
                // lowercased local name is kept, so namespaces are dropped; attributes keep their
                // names.
                foreach (XElement element in xDoc.Descendants().Elements())
                    element.Name = element.Name.LocalName.ToLower();
                value = xDoc.ToXmlDocument(true);
                return xDoc.ToXmlDocument(true);
            }
            catch
            {
                // Any conversion failure returns the input unchanged.
                return value;
            }
        }

        internal static XmlDocument ToXml(this string pUserXml)
        {
            // Clearing XmlResolver stops external entities and DTDs from being fetched during
            // parsing; malformed text still throws XmlException.
            XmlDocument signedXml = new XmlDocument { XmlResolver = null };
            signedXml.LoadXml(pUserXml);
            return signedXml;
        }
        internal static string FormatXML(this XmlElement xmlel)
        {
            string xmlRes = "";
            using (MemoryStream doc = new MemoryStream())
            {
                XmlWriterSettings ws = new XmlWriterSettings
                {
                    Indent = true,
                    NewLineHandling = NewLineHandling.Entitize,
                    OmitXmlDeclaration = false,
                    ConformanceLevel = ConformanceLevel.Fragment //umožní vypsat více TOP-Level elementů v XMLData.
                };

                // CloseOutput is false by default, so disposing the writer leaves the memory
                // stream open for the reader below.
                using (XmlWriter writer = XmlWriter.Create(doc, ws))
                {
                    //musim si zapsat element do writeru a pak zpetne naplnit obsah, protoze obsah je formatovany, ale samotny element ne...
                    writer.WriteStartElement(xmlel.Prefix, xmlel.LocalName, xmlel.NamespaceURI);
                    xmlel.WriteContentTo(writer);
                    writer.WriteEndElement();

                    // Flushing before rewinding puts the buffered output into the stream before it
                    // is read from the start.
                    writer.Flush();
                    doc.Flush();
                    doc.Position = 0;
                }
                using (StreamReader sReader = new StreamReader(doc))
                {
                    xmlRes = sReader.ReadToEnd();
                }
            }
            return xmlRes;
        }
    }
}
