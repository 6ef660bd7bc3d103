/*
 * Static XML helpers for stripping namespaces by round-tripping an XmlDocument through XDocument
 * and for converting between the two document models. It also provides lookups that swallow
 * errors, a recursive search by attribute value, removal of a single element, copying a node into
 * its own document, and pretty-printing. The conversions read through XmlNodeReader or
 * XDocument.CreateReader, so no text is re-parsed between the two models.
 */
using Galnobex.Tools.logger;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using System.Xml.Linq;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    public static class XmlTool
    {
        #region XML
        internal static void RemoveAllNamespaces(XElement xEl)
        {
            foreach (XElement el in xEl.DescendantsAndSelf())
            {
                // Assigning only the local name drops the element's namespace, so p:Item becomes
                // Item.
                el.Name = el.Name.LocalName; // RemoveNamespace
                // Declarations are collected into a list first, because removing attributes while
                // enumerating Attributes() would change the sequence being enumerated. Ordinary
                // prefixed attributes are not renamed.
                if (el.HasAttributes)
                {
                    // remove xmlns:..
                    var nsDeclList = el.Attributes().Where(n => n.IsNamespaceDeclaration).ToList();
                    foreach (var attr in nsDeclList) attr.Remove();
                }
            }
        }

        /// <summary>
        /// Removes the namespace from the Xml Document that has been passed
        /// </summary>
        /// <param name="xmlString">The XML as a string</param>
        /// <returns>A new XML Document</returns>
        public static XmlDocument RemoveNamespace(string xmlString)
        {
            var xmlDoc = new XmlDocument();
            // Malformed input throws from LoadXml, and nothing here catches it.
            xmlDoc.LoadXml(xmlString);

            var xDoc = xmlDoc.ToXDocument();
            RemoveAllNamespaces(xDoc.Root);

            return xDoc.ToXmlDocument();
        }

        /// <summary>
        /// Convert an XDocument to an XmlDocument
        /// </summary>
        /// <param name="xDocument">A System.Xml.Linq.XDocument object</param>
        /// <returns>A System.Xml.XmlDocument</returns>
        public static XmlDocument ToXmlDocument(this XDocument xDocument)
        {
            var xmlDocument = new XmlDocument() { XmlResolver = null };
            using (var xmlReader = xDocument.CreateReader())
            {
                xmlDocument.Load(xmlReader);
                var documentElement = xmlDocument.DocumentElement;
                // The root is already a child after Load. Appending it again moves it to the last
                // position among the document's children instead of duplicating it.
                xmlDocument.AppendChild(documentElement);
            }
            return xmlDocument;
        }

        public static Xml ToXml(this XDocument xDocument)
        {
            // Same conversion as ToXmlDocument, but into an Xml, whose constructor disables
            // external resolution.
            var xml = new Xml();
            using (var xmlReader = xDocument.CreateReader())
            {
                xml.Load(xmlReader);
                var documentElement = xml.DocumentElement;
                xml.AppendChild(documentElement);
            }
            return xml;
        }

        /// <summary>
        /// Convert an XMLDocument to an XDocument
        /// </summary>
        /// <param name="xmlDocument">A System.Xml.XmlDocument object</param>
        /// <returns>A System.Xml.Linq.XDocument</returns>
        public static XDocument ToXDocument(this XmlDocument xmlDocument)
        {
            using (var nodeReader = new XmlNodeReader(xmlDocument))
            {
                // Skips comments, processing instructions and whitespace before the root, so those
                // are not carried into the XDocument.
                nodeReader.MoveToContent();
                return XDocument.Load(nodeReader);
            }
        }



        /// <summary>
        /// Returns "" both when nothing matches and when the query fails, as for an invalid XPath
        /// or a null node. An empty element therefore looks the same as a missing one.
        /// </summary>
        public static string SelectSingleValue(XmlNode xml, string nodeName)
        {
            string value = "";
            try
            {
                XmlNode xmlNode = xml.SelectSingleNode(nodeName);
                if (xmlNode != null)
                    value = xmlNode.InnerText;
            }
            catch
            {
            }

            return value;
        }

        /// <summary>
        /// Returns null when nothing matches or the query throws.
        /// </summary>
        public static XmlNode SelectSingleNode(XmlDocument xml, string nodeName)
        {
            XmlNode xmlNode = null;

            try
            {
                xmlNode = xml.SelectSingleNode(nodeName);
            }
            catch
            {
            }

            return xmlNode;
        }
        /// <summary>
        /// Searches depth first in document order, testing each element before its children, and
        /// returns the first match. GetAttribute yields "" for a missing attribute, so an attrValue
        /// of "" matches the first element that lacks the attribute; a null attrValue throws.
        /// </summary>
        public static XmlElement FindNodeWithAttributeValueIn(XmlNodeList data, string attrName, string attrValue)
        {

            if (data != null && data.Count > 0)
            {
                foreach (XmlNode tmp in data)
                {
                    if (tmp is XmlElement)
                    {
                        var element = tmp as XmlElement;
                        if (attrValue.Equals(element.GetAttribute(attrName)))
                        {
                            return element;
                        }
                    }
                    XmlElement elementTmp = FindNodeWithAttributeValueIn(tmp.ChildNodes, attrName, attrValue);
                    if (elementTmp != null)
                    {
                        return elementTmp;
                    }
                }
            }
            return null;
        }

        public static void RemoveElementFromXml(XmlDocument xmlRemoved, string path)
        {
            // Only the first match is removed, and a path that matches nothing leaves the document
            // unchanged.
            XmlNode xmlRemovedNodes = xmlRemoved.SelectSingleNode(path);

            try
            {
                if (xmlRemovedNodes != null)
                {
                    xmlRemovedNodes.ParentNode.RemoveChild(xmlRemovedNodes);
                }

            }
            finally
            {

            }
        }

        public static XmlDocument RemoveElement(XmlDocument sourceXml, string path)
        {
            // Reloading from its own text rebuilds the nodes in place. The same instance is
            // modified and returned, not a copy.
            sourceXml.LoadXml(sourceXml.OuterXml);

            RemoveElementFromXml(sourceXml, path);
            return sourceXml;
        }

        public static XmlDocument XmlNodeToDocument(XmlNode ele)
        {
            XmlDocument renewXml = new XmlDocument();
            // The node's markup must form a complete document with one root element; otherwise
            // LoadXml throws to the caller.
            renewXml.LoadXml(ele.OuterXml);
            return renewXml;
        }



        public static string FormatXML(string xml)
        {
            string XmlString = "";
            MemoryStream ms = new MemoryStream();
            XmlTextWriter w = new XmlTextWriter(ms, System.Text.Encoding.Unicode);
            XmlDocument doc = new XmlDocument();
            try
            {
                // Load the XmlDocument with the XML.  
                doc.LoadXml(xml);
                // Indented output puts each element on its own line.
                w.Formatting = Formatting.Indented;
                // Write the XML into a formatting XmlTextWriter  
                doc.WriteContentTo(w);
                w.Flush();
                ms.Flush();
                // Have to rewind the MemoryStream in order to read  
                // its contents.  
                ms.Position = 0;
                // Read MemoryStream contents into a StreamReader.  
                StreamReader sr = new StreamReader(ms);
                // Extract the text from the StreamReader.  
                XmlString = sr.ReadToEnd();
                ms.Close();
                w.Close();
            }
            catch
            {
                // Any failure, such as malformed input, returns the text unchanged.
                return xml;
            }
            return XmlString;
        }
        #endregion
    }
}
