using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// SignedXml pro podpis XAdES: reference na podepsané vlastnosti (ds:Object, který ještě není v dokumentu)
    /// se hledají i v objektech přidaných přes AddXadesObject, a element SignatureValue dostane Id.
    /// </summary>
    [ComVisible(false)]
    public class XmlSigned : SignedXml
    {
        private readonly List<XmlElement> xadesObjects = new List<XmlElement>();

        public XmlSigned(XmlDocument document) : base(document) { }

        public XmlSigned(XmlElement element) : base(element) { }

        /// <summary>Id elementu SignatureValue</summary>
        public string SignatureValueId { get; set; }

        /// <summary>Přidá element, ve kterém se hledají cíle referencí s Id.</summary>
        public void AddXadesObject(XmlElement xadesObject)
        {
            xadesObjects.Add(xadesObject);
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            var element = base.GetIdElement(document, idValue);
            if (element != null)
                return element;
            foreach (var xadesObject in xadesObjects)
            {
                element = xadesObject.SelectSingleNode("descendant-or-self::*[@Id='" + idValue + "']") as XmlElement;
                if (element != null)
                    return element;
            }
            return null;
        }

        public new XmlElement GetXml()
        {
            var xml = base.GetXml();
            if (!string.IsNullOrEmpty(SignatureValueId))
            {
                var value = xml.GetElementsByTagName("SignatureValue", XmlDsigNamespaceUrl);
                if (value.Count > 0)
                    ((XmlElement)value[0]).SetAttribute("Id", SignatureValueId);
            }
            return xml;
        }
    }
}
