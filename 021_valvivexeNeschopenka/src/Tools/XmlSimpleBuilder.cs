using System;
using System.Xml;
using System.Xml.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace valvivex.eNeschopenka.Tools
{
    /// <summary>
    /// Zjednodušuje vytváření jednoduchého xml. Slouží jen k vytvoření nových
    /// parametrů (atributů).
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class XmlSimpleBuilder:IDisposable
    {
        public XDocument doc { get; set; }

         /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="rootElementName">Jméno kořenového elementu</param>
        /// <param name="inputXml">Vstupní řetězec z xml nebo html s nadřazeným root do kterého se zařadí nová struktura</param>
        public XmlSimpleBuilder(string rootElementName = "", string inputXml = "")
        {
            if (rootElementName != "")
            {
                doc = new XDocument(new XElement(rootElementName));
            }
            if (inputXml != "")
                doc = XDocument.Parse(inputXml);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="inputXml">Vstupní xml dokument</param>
        public XmlSimpleBuilder(XmlDocument inputXml)
        {
            doc = XDocument.Parse(inputXml.OuterXml);
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="inputXml">Vstupní xml ve streamu</param>
        public XmlSimpleBuilder(IStream inputXml)
        {
            doc = XDocument.Load(new StreamAdaptor(inputXml));
        }

        /// <summary>
        /// Přidá atribut
        /// </summary>
        /// <param name="elementName"></param>
        /// <param name="elementValue"></param>
        public XmlSimpleBuilder Add(string elementName, object elementValue)
        {
            if (elementValue != null)
            {
                doc.Root.Add(new XElement(elementName, elementValue));
            }   
            else
                doc.Root.Add(new XElement(elementName));
            return this;
        }

        /// <summary>
        /// Ověří, zda je doc prázdný.
        /// </summary>
        /// <returns>Stav</returns>
        public Boolean IsEmpty()
        {
            if (doc == null || doc.Root == null)
                return true;
            return false;
        }

        /// <summary>
        /// Přidá jiný element
        /// </summary>
        /// <param name="xmlChild">Jiný element</param>
        public XmlSimpleBuilder Add(XmlNode xmlChild)
        {
            XElement newElement = XDocument.Parse(xmlChild.OuterXml).Root;
            doc.Root.Add(newElement);
            return this;
        }

        /// <summary>
        /// Vrátí xml. Return XmlDocument objekt, v opačném případě null
        /// </summary>
        /// <param name="declaration">Pokud je true, doplní hlavičku xml dokumentu</param>
        public XmlDocument ToXmlDoc(bool declaration = true)
        {
            return XmlTool.ToXmlDocument(doc, declaration);
        }

        /// <summary>
        /// Vrátí root xml jako řetězec.
        /// </summary>
        public override String ToString()
        {
            return doc.Root.ToString();
        }

        /// <summary>
        /// Doplní do IStream. Pokud je nesmyslná vstupní hodnota, framework nepřijme.
        /// </summary>
        /// <param name="stream"></param>
        public void ToIStream(IStream stream)
        {
            StreamConventor.ToIStream(XmlTool.ToXmlDocument(doc, true), stream);
        }

        /// <summary>
        /// Destruktor
        /// </summary>
        public void Dispose()
        {
            if (doc != null)
                doc.Root.RemoveAll();
            doc = null;
        }
    }
}
