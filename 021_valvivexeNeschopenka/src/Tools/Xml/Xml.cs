using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Runtime.InteropServices.ComTypes;


namespace valvivex.eNeschopenka.Tools.Xml
{
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class Xml : XmlDocument,IDisposable
    {
        /// <summary>
        /// Zkontroluje zda je prazdny XML
        /// </summary>
        /// <returns>Vraci true je-li prazdny XML, vraci false je-li XML obsahuje data</returns>
        public bool IsEmpty => base.ChildNodes.Count == 0;

        public Xml() { XmlResolver = null; }

        /// <summary>
        /// Přechozí konstruktor není mezi exportovaný na com.
        /// Umožňuje z TPS načíst buď xml string, stream, nebo cestu k souboru.
        /// </summary>
        /// <param name="xml">Vstupní xml</param>
        public Xml(string xml)
        { 
            XmlResolver = null;

            if (String.IsNullOrEmpty(xml))
                return;

            bool ok = xml.IndexOfAny(System.IO.Path.GetInvalidPathChars()) == -1;//obsahuje invalid path character
            if (ok)
                  ok = Path.IsPathRooted(xml);//obsahuje paths to some root
            if (ok)
            {
                Load(xml);
            }
            else
            {
                    LoadXml(xml);
            }

        }

        public Xml(IStream xml) 
        {
            XmlResolver = null;
            string input = StreamConventor.ToStr(xml);
            if (String.IsNullOrEmpty(input))
                return;
            LoadXml(input);
      
        }

        public Xml(System.Xml.XmlDocument xml)
        {
            XmlResolver = null;
            if (xml == null)
                return;
            if (xml.DocumentElement == null)
                return;
            LoadXml(xml.OuterXml);
        }

        public void Dispose()
        {            
            if (this != null)
                this.RemoveAll();
        }

        /// <summary>
        /// Vraci cisty XML dokument
        /// </summary>
        /// <returns>Vraci outer XML</returns>
        public override string ToString() { return this.OuterXml??"<result />"; }

        /// <summary>
        /// Prepíše xml za jiný.
        /// </summary>
        /// <param name="newXml"></param>
        public void Assign(XmlDocument newXml)
        {
            Assign(newXml.OuterXml);
        } 

        /// <summary>
        /// Prepíše xml za jiný.
        /// </summary>
        /// <param name="newXml"></param>
        public void Assign(String newXml)
        {
            RemoveAll();
            LoadXml(newXml);
        }

        /// <summary>
        /// Vybere jeden řádek. Pokud nic nenajde vrací null.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public string SelectSingleValue(string xpath)
        {
            return DocumentElement.SelectSingleNode(xpath)?.InnerText;
        }

        public int? SelectSingleInt(string xpath, int? defaultValue = null)
        {
            if (Int32.TryParse(SelectSingleValue(xpath), out int v))
                return v;
            return defaultValue;
        }

        public string SelectSingleValue(string xpath, XmlNamespaceManager nsp)
        {
            return DocumentElement.SelectSingleNode(xpath, nsp)?.InnerText;
        }

        /// <summary>
        /// Vloží nový uzel
        /// Pokud nic nenajde vrací null.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlNode InsertChild(string xpath, object value)
        {
            XmlNode node = null;
            try
            {
                XmlNode existing = DocumentElement.SelectSingleNode(xpath);
                node = existing?.FirstChild ?? existing;

                if (node == null)
                {
                    int sep = xpath.LastIndexOf('/') + 1;
                    string name = xpath.Substring(sep, xpath.Length - sep);
                    node = CreateElement(name);

                    node.InnerText = value.ToString();
                    XmlNode parent = sep > 1
                        ? (DocumentElement.SelectSingleNode(xpath.Substring(0, sep - 1)) ?? InsertChild(xpath.Substring(0, sep - 1), string.Empty))
                        : DocumentElement;
                    parent.AppendChild(node);
                }
            }
            catch
            {
                return null;
            }
            return node;
        }


        /// <summary>
        /// Vloží nový uzel
        /// Pokud nic nenajde vrací null.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static string InsertChild(string xmlOuter, string xpath, object value)
        {
            try
            {
                using (var doc = new Xml(xmlOuter))
                {
                    doc.InsertChild(xpath, value);
                    return doc.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }

        /// <summary>
        /// Doplní do IStream. Pokud je nesmyslná vstupní hodnota, framework nepřijme.
        /// </summary>
        /// <param name="stream"></param>
        public void ToIStream(IStream stream)
        {
            if (!String.IsNullOrEmpty(this.ToString()))
                StreamConventor.ToIStream(this.ToString(), stream);
        }


        /// <summary>
        /// Vloží nebo aktualizuje uzel
        /// Pokud nic nenajde vrací null.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public XmlNode InsertUpdateChild(string xpath, object value)
        {
            XmlNode node = null;
            try
            {
                node= DocumentElement.SelectSingleNode(xpath)?.FirstChild;

                if (node == null)
                {
                    node = InsertChild(xpath, value);
                }

                node.InnerText = value.ToString();
            }
            catch
            {
                return null;
            }
            return node;
        }


        /// <summary>
        /// Vloží nebo aktualizuje uzel
        /// Pokud nic nenajde vrací null.
        /// </summary>
        /// <param name="xpath"></param>
        /// <returns></returns>
        public static string InsertUpdateChild(string xmlOuter, string xpath, object value)
        {
            try
            {
                using (var doc = new Xml(xmlOuter))
                {
                    doc.InsertUpdateChild(xpath, value);
                    return doc.ToString();
                }
            }
            catch
            {
                return xmlOuter;
            }
        }

        /// <summary>
        /// Create new xml string from root name.
        /// </summary>
        public static Xml Create(String rootName)
        {
            var doc = new XDocument(new XElement(rootName));
            return new Xml(doc.Root.ToString());
        }
    }
}
