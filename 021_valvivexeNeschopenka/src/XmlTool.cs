/*
 * Helpers for XmlDocument and XDocument: stripping namespaces, converting between the two models,
 * XPath lookups that return "" or null instead of failing, a recursive attribute search, and
 * removal of an element chosen by XPath. Namespace stripping converts to XDocument, renames the
 * elements and drops the xmlns attributes there, then converts back through ToXmlDocument.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public static class XmlTool
    {
        //smaže v celém xml jménný prostor 
        internal static void RemoveAllNamespaces(XElement xEl)
        {
            // Every element, the root included, is renamed to its local name and loses its xmlns
            // declarations. ToList copies the matches first, because removing attributes while the
            // lazy Where is still enumerating would break the iteration.
            foreach (var el in xEl.DescendantsAndSelf())
            {
                el.Name = el.Name.LocalName;
                if (el.HasAttributes)
                {
                    foreach (var xA in el.Attributes().Where(xA => xA.IsNamespaceDeclaration).ToList())
                        xA.Remove();
                }
            }
        }

        /// <summary>
        /// Round-trips through XDocument and returns a new XmlDocument with a UTF-8 declaration, so
        /// the caller must use the return value. On any exception the error is logged and the input
        /// document is returned unchanged.
        /// </summary>
        public static XmlDocument RemoveAllNamespaces(this XmlDocument xml)
        {
            try
            {
                var xmlDOC = ToXDocument(xml);
                RemoveAllNamespaces(xmlDOC.Root);
                xml = ToXmlDocument(xmlDOC, true);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
            }
            return xml;
        }

        /// <summary>
        /// Text that cannot be parsed is logged and yields null, not an empty document.
        /// </summary>
        public static XmlDocument RemoveAllNamespaces(this string xmlString)
        {
            var xmlDocWithNoNS = new XmlDocument();
            try
            {
                xmlDocWithNoNS.LoadXml(xmlString);
                return xmlDocWithNoNS.RemoveAllNamespaces();
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                return null;
            }
        }

        //prevadi XDocument zpet do XmlDocument, volitelne s XML deklaraci
        public static XmlDocument ToXmlDocument(this XDocument xDocument, bool declaration = true)
        {
            // A null XmlResolver keeps Load from fetching external resources. The declaration is
            // inserted after Load, because Load replaces all existing children of the document.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            XmlDeclaration xmldecl = null;
            if (declaration) xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null);
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
                var root = xmlDocument.DocumentElement;
                if (xmldecl != null)
                    xmlDocument.InsertBefore(xmldecl, root);
            }
            return xmlDocument;
        }

        //pouziva se na odebrani namespace
        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }

        //Vrací uzel jako string. Případně jako prázdný řetezec.
        public static string SelectSingleNode(XmlNode xml, string nodeName)
        {
            // Returns the matched node's InnerText, or "" when nothing matches or the XPath is
            // invalid.
            var result = "";
            try
            {
                var ns = xml.SelectSingleNode(nodeName);
                if (ns != null) result = ns.InnerText;
            }
            catch
            {
                // ignored
            }
            return result;
        }

        //pokud existuje - vraci XmlNode
        public static XmlNode SelectSingleNode(this XmlDocument xml, string nodeName)
        {
            XmlNode result = null;
            try
            {
                result = xml.SelectSingleNode(nodeName);
            }
            catch
            {
                // ignored
            }
            return result;
        }

        /// <summary>
        /// Depth-first, pre-order search through the list and all descendants, returning the first
        /// element whose attribute equals attrValue. GetAttribute gives "" for a missing attribute,
        /// so an attrValue of "" also matches elements that lack it.
        /// </summary>
        public static XmlElement FindNodeWithAttributeValueIn(XmlNodeList data, string attrName, string attrValue)
        {
            if (data != null && data.Count > 0)
            {
                foreach (XmlNode xmlNode in data)
                {
                    XmlElement element = xmlNode as XmlElement;
                    if (element != null && attrValue.Equals(element.GetAttribute(attrName))) return element;
                    if ((element = FindNodeWithAttributeValueIn(xmlNode.ChildNodes, attrName, attrValue)) != null) return element;
                }
            }
            return null;
        }

        //Odebere v XML element dle defenice cesty.
        public static void RemoveElementFromXml(XmlDocument xmlRemoved, string path)
        {
            // Removes only the first node the XPath matches; no match leaves the document
            // unchanged.
            var node = xmlRemoved.SelectSingleNode(path);
            try
            {
                if (node != null)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            finally
            {
            }
        }

        //vrací stejný XML dokument bez definovaného elementu
        public static XmlDocument RemoveElement(XmlDocument sourceXml, string path)
        {
            // Re-parses the document from its own OuterXml into the same instance, so the caller's
            // object is the one changed and returned.
            sourceXml.LoadXml(sourceXml.OuterXml.ToString());
            RemoveElementFromXml(sourceXml, path);
            return sourceXml;
        }

        public static XmlDocument XmlNodeToDocument(XmlNode ele)
        {
            // The node's OuterXml must form a well-formed document on its own, such as a single
            // element.
            System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
            xDoc.LoadXml(ele.OuterXml);

            return xDoc;
        }
    }
}
