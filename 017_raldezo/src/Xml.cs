/*
 * Extends XmlDocument so it can be built from a file path, XML text, a COM IStream, another
 * document or a reader; each instance has external resolution turned off. It adds helpers that
 * read single values by XPath, insert or update child elements, and copy the document back into an
 * IStream. The static helpers work on XML strings and return the input unchanged when anything
 * fails.
 */
using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Xml;
using Dialog.Goblin;
using raldezo.xmlExtended;

namespace raldezo
{
    public class Xml : XmlDocument, IDisposable
    {
        /// <summary>
        /// True for a new instance, for one built from empty input, and after Dispose.
        /// </summary>
        public bool IsEmpty { get { return base.ChildNodes.Count == 0; } }

        public Xml()
            : base()
        {
            // With no resolver set, external resources the document refers to, such as external
            // DTDs, are not fetched.
            this.XmlResolver = null;
        }

        public Xml(string xml)
        {
            this.XmlResolver = null;

            if (string.IsNullOrEmpty(xml)) return;

            // The string is loaded as a file only if it contains no invalid path characters and is
            // a rooted path such as "C:\data\init.xml". A relative path, or markup such as "<a/>",
            // is parsed as XML text.
            bool isFile = xml.IndexOfAny(Path.GetInvalidPathChars()) == -1;

            if (isFile) isFile = Path.IsPathRooted(xml);

            if (isFile)
                base.Load(xml);
            else
                base.LoadXml(xml);
        }

        public Xml(IStream xml)
        {
            this.XmlResolver = null;

            // The stream is first parsed into a temporary document, and that document's markup is
            // parsed again here. A null stream leaves this document empty.
            string xmlStr = Xml.ToString(xml);

            if (string.IsNullOrEmpty(xmlStr)) return;

            base.LoadXml(xmlStr);
        }

        public Xml(XmlDocument xml)
        {
            this.XmlResolver = null;

            if (xml == null) return;

            if (xml.DocumentElement == null) return;

            // Copies by parsing the source's markup again, so the new document shares no nodes
            // with the source. A source without a root element gives an empty document.
            base.LoadXml(xml.OuterXml);
        }

        public Xml(XmlReader xml)
        {
            this.XmlResolver = null;

            if (xml == null) return;

            base.Load(xml);
        }

        public void Dispose()
        {
            if (this != null)
            {
                // Removes all nodes, so IsEmpty is true afterwards.
                this.RemoveAll();
            }
        }

        /// <summary>
        /// This hides object.ToString instead of overriding it, so the markup version is used only
        /// through a reference typed as Xml.
        /// </summary>
        public new string ToString()
        {
            return base.OuterXml?.ToString();
        }

        public void Assign(XmlDocument newXml)
        {
            this.Assign(newXml.OuterXml);
        }

        public void Assign(string newXml)
        {
            // If the new markup fails to parse, the exception reaches the caller and the document
            // is left empty.
            base.RemoveAll();

            base.LoadXml(newXml);
        }

        public string SelectSingleValue(string xpath)
        {
            // Returns null when the path matches nothing, and throws if the document has no root
            // element.
            return this.DocumentElement.SelectSingleNode(xpath)?.InnerText;
        }

        public int? SelectSingleInt(string xpath, int? defaultValue = null)
        {
            string value = this.SelectSingleValue(xpath);

            // A missing node and non-integer text both give defaultValue. For example, "42" gives
            // 42, while "4.2" gives the default.
            if (int.TryParse(value, out int result))
            {
                return result;
            }

            return defaultValue;
        }

        public string SelectSingleValue(string xpath, XmlNamespaceManager nsp)
        {
            return this.DocumentElement.SelectSingleNode(xpath, nsp)?.InnerText;
        }

        //get node by path. Create if not exist (path uses "/#attribute" for attribute node insert)
        public XmlNode InsertChild(string xpath, object value)
        {
            XmlNode node = null;
            try
            {
                // Returns the first child of the matched node, usually its text node, not the
                // matched element itself.
                node = this.DocumentElement.SelectSingleNode(xpath)?.FirstChild;

                if (node == null && value != null)
                {
                    // Only the last path segment is used: for "a/b/c", a <c> element is appended
                    // directly under the root, not under a/b.
                    int i = xpath.LastIndexOf('/') + 1;

                    if (i < 0)
                    {
                        i = 0;
                    }

                    string xpath1 = xpath.Substring(i, xpath.Length - i);
                    node = base.CreateElement(xpath1);
                    node.InnerText = value.ToString();
                    this.DocumentElement.AppendChild(node);
                }
            }
            catch
            {
                // Any failure, such as a missing root element or an invalid element name, returns
                // null instead of throwing.
                return null;
            }
            return node;
        }

        public static string InsertChild(string xmlOuter, string xpath, object value)
        {
            try
            {
                // xmlOuter goes through the same file-or-text test as the string constructor.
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

        public void ToIStream(IStream stream)
        {
            // Nothing is written when the document has no markup.
            if (!string.IsNullOrEmpty(this.ToString()))
                Xml.StringToIStream(stream, this.ToString());
        }

        public XmlNode InsertUpdateChild(string xpath, object value)
        {
            XmlNode node = null;
            try
            {
                node = this.DocumentElement.SelectSingleNode(xpath)?.FirstChild;

                // When nothing matches, InsertChild creates the element. A null value leaves node
                // null, so the next line throws, and the catch returns null.
                if (node == null)
                    node = InsertChild(xpath, value);

                // For an existing node, this replaces the text of its first child.
                node.InnerText = value.ToString();
            }
            catch
            {
                return null;
            }

            return node;
        }

        public static string InsertUpdateChild(string xmlOuter, string xpath, object value)
        {
            try
            {
                using (Xml xml = new Xml(xmlOuter))
                {
                    xml.InsertUpdateChild(xpath, value);
                    return xml.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }

        public static string ToString(IStream inStream)
        {
            XmlDocument xmlDocument = Xml.ToXmlDocument(inStream);

            if (xmlDocument == null) return null;

            return xmlDocument.OuterXml;
        }

        public static XmlDocument ToXmlDocument(IStream inStream)
        {
            XmlDocument reqDoc = null;
            try
            {
                if (inStream != null)
                {
                    // StreamAdaptor presents the IStream as a .NET stream that XmlReader can read;
                    // both are disposed once loading finishes.
                    using (var volya = new StreamAdaptor(inStream))
                    {
                        using (var xmlRdr = XmlReader.Create(volya))
                        {
                            reqDoc = new XmlDocument()
                            {
                                XmlResolver = null
                            };

                            reqDoc.Load(xmlRdr);
                        }
                    }
                }
            }
            catch
            {
                // Parse errors reach the caller, while a null stream returns null instead.
                throw;
            }

            return reqDoc;
        }

        public static void StringToIStream(IStream outStream, string inString)
        {
            byte[] byteArray = new byte[0];

            // The text is encoded as UTF-8 without a byte-order mark; null or empty input writes
            // zero bytes.
            if (!string.IsNullOrEmpty(inString))
                byteArray = Encoding.UTF8.GetBytes(inString);

            MemoryStream stream = new MemoryStream(byteArray);

            ToIStream(outStream, stream.ToArray());
        }

        public static void ToIStream(IStream outStream, byte[] data)
        {
            XMLDOMDocumentManipulator xMLDOMDocumentManipulator = new XMLDOMDocumentManipulator(outStream);
            // If the target supports the manipulator's XML DOM document path, the data is saved
            // through it; otherwise the raw bytes are written to the stream.
            if (xMLDOMDocumentManipulator.IsXMLDOMDocumentSupported())
            {
                xMLDOMDocumentManipulator.SaveToXMLDOMDocument(data);
            }
            else
            {
                // Passing IntPtr.Zero means the number of bytes written is not reported back.
                outStream.Write(data, data.Length, IntPtr.Zero);
            }
        }
    }
}
