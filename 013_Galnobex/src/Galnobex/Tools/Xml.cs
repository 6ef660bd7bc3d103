/*
 * XmlDocument subclass with external resolution turned off in every constructor. It can be built
 * from a file path or XML text, a COM stream, another XmlDocument or an XDocument; a null or empty
 * source leaves the document empty. Dispose only clears the nodes, which lets the static helpers
 * wrap a temporary instance in using. The instance helpers work by XPath relative to the root
 * element, so they need a loaded document. The static string overloads parse text, apply one
 * change and return the new text, or the original text if anything throws.
 */
using Galnobex.Tools.logger;
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Xml;
using System.Xml.Linq;

namespace Galnobex.Tools
{
    public class Xml : XmlDocument, IDisposable
    {

        #region Property
        /// <summary>
        /// True until something is loaded; an empty source in any constructor leaves it true.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.ChildNodes.Count == 0;
            }
        }
        #endregion

        #region Constructors
        public Xml()
        {
            //zrusime DTD kvůli 500 požadavků za minutu na server w3org.
            this.XmlResolver = null;
        }

        public Xml(string xml)
        {
            //zrusime DTD kvůli 500 požadavků za minutu na server w3org.
            this.XmlResolver = null;
            if (string.IsNullOrEmpty(xml)) { return; }
            // A string that names an existing file is loaded from disk; anything else is parsed as
            // XML text.
            if (File.Exists(xml))
            {
                this.Load(xml);
                return;
            }
            this.LoadXml(xml);
        }
        public Xml(IStream xml)
        {
            //zrusime DTD kvůli 500 požadavků za minutu na server w3org.
            this.XmlResolver = null;
#pragma warning disable CA1416 // Ověřit kompatibilitu platformy
            // A null stream converts to null, which leaves the document empty.
            var xml2 = StreamConventor.ToString(xml);
#pragma warning restore CA1416 // Ověřit kompatibilitu platformy
            if (string.IsNullOrEmpty(xml2))
            {
                return;
            }
            this.LoadXml(xml2);
        }
        public Xml(XmlDocument xml)
        {
            //zrusime DTD kvůli 500 požadavků za minutu na server w3org.
            this.XmlResolver = null;
            if (xml == null) { return; }
            // A document without a root element is not copied, which avoids calling LoadXml on an
            // empty string.
            if (xml.DocumentElement == null) { return; }
            this.LoadXml(xml.OuterXml);
        }
        public Xml(XDocument xml)
        {
            //zrusime DTD kvůli 500 požadavků za minutu na server w3org.
            this.XmlResolver = null;
            if (xml == null) { return; }
            if (xml.Root == null) { return; }
            this.LoadXml(xml.ToString());
        }
        #endregion

        public void Dispose()
        {
            this.RemoveAll();
        }

        #region Overrides
        /// <summary>
        /// This hides Object.ToString rather than overriding it, so it only applies when called
        /// through an Xml-typed reference.
        /// </summary>
        public new string ToString()
        { return this.OuterXml; }
        #endregion

        public void Assign(XmlDocument newXml)
        {
            this.Assign(newXml.OuterXml);
        }

        public void Assign(string newXml)
        {
            this.RemoveAll();
            this.LoadXml(newXml);
        }

        public string SelectSingleValue(string xpath)
        {
            // The query is evaluated against DocumentElement, so on an empty document this throws
            // instead of returning null.
            return DocumentElement.SelectSingleNode(xpath)?.InnerText;
        }

        public int? SelectSingleInt(string xpath, int? defaultValue = null)
        {
            // A missing node, or text that is not an integer, returns defaultValue: "42" gives 42,
            // while "4.2" gives the default.
            if (int.TryParse(this.SelectSingleValue(xpath), out int result))
            {
                return result;
            }
            return defaultValue;
        }

        public string SelectSingleValue(string xpath, XmlNamespaceManager nsp)
        {
            return DocumentElement.SelectSingleNode(xpath, nsp)?.InnerText;
        }

        public XmlNode InsertChild(string xpath, object value)
        {
            XmlNode renewXml = null;
            try
            {
                // An existing node with a first child is returned untouched and value is ignored.
                // A missing node, or one with no children, leads to a new element.
                renewXml = DocumentElement.SelectSingleNode(xpath)?.FirstChild;
                if (renewXml == null)// pokud node neexistuje, vlozime ji k rodici
                {
                    var i = xpath.LastIndexOf('/');
                    if (i < 0) i = 0;
                    // The new element is named after the last path segment and appended directly
                    // under the root. For example, "Header/Token" gives LastIndexOf 6 and
                    // Substring "/Token", so the name is "Token"; a path without a slash uses the
                    // whole string.
                    var element = xpath.Substring(i).TrimStart('/');
                    renewXml = CreateElement(element);
                    renewXml.InnerText = value.ToString();
                    DocumentElement.AppendChild(renewXml);
                }
            }
            catch
            {
                return null;
            }
            return renewXml;
        }

        public static string InsertChild(string xmlOuter, string xpath, object value)
        {//insert Node as a child
            try
            {
                using (Xml xml = new Xml(xmlOuter))
                {
                    xml.InsertChild(xpath, value);
                    return xml.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }

        public bool CreateOrEditSingleValue(string xpath, object value)
        {
            try
            {
                XmlNode tmpXml = DocumentElement.SelectSingleNode(xpath);
                if (tmpXml == null)// pokud node neexistuje, vlozime ji k rodici
                {
                    var i = xpath.LastIndexOf('/');
                    if (i < 0) i = 0;
                    var element = xpath.Substring(i).TrimStart('/');
                    tmpXml = CreateElement(element);
                    DocumentElement.AppendChild(tmpXml);
                }
                // A null value throws here and the method returns false, as it does for an invalid
                // XPath or an empty document.
                tmpXml.InnerText = value.ToString();
            }
            catch
            {
                return false;
            }
            return true;
        }

        public bool CreateSingleValue(string xpath, object value)
        {
            try
            {
                // Same creation rule as InsertChild, but success is reported as a boolean and an
                // existing value is never changed.
                XmlNode insertNode = DocumentElement.SelectSingleNode(xpath)?.FirstChild;
                if (insertNode == null)// pokud node neexistuje, vlozime ji k rodici
                {
                    var i = xpath.LastIndexOf('/');
                    if (i < 0) i = 0;
                    var element = xpath.Substring(i).TrimStart('/');
                    insertNode = CreateElement(element);
                    insertNode.InnerText = value.ToString();
                    DocumentElement.AppendChild(insertNode);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        public void ToIStream(IStream stream)
        {
            // An empty document writes nothing and leaves the stream as it was.
            if (!string.IsNullOrEmpty(this.ToString()))
            {
                StreamConventor.StringToIStream(stream, this.ToString());
            }
        }

        public static string CreateOrEditSingleValue(string xmlOuter, string xpath, object value)
        {
            try
            {
                // Null or empty input gives an empty document whose edit fails quietly, so the
                // result is "" rather than the input.
                using (Xml xml = new Xml(xmlOuter))
                {
                    xml.CreateOrEditSingleValue(xpath, value);
                    return xml.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }
        public static string CreateSingleValue(string xmlOuter, string xpath, object value)
        {
            try
            {
                using (Xml xml = new Xml(xmlOuter))
                {
                    xml.CreateSingleValue(xpath, value);
                    return xml.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }
    }
}
