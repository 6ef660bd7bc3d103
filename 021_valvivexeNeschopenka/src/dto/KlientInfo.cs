/*
 * Builds the KlientInfo XML fragment of a request header. KlientInfoElem and its nested
 * OrganizaceInfoElem each turn their string properties into child elements and leave out any that
 * are null or empty. The KlientInfo element itself sits in the IkreDpnMessages namespace. Every
 * child element, OrganizaceInfo included, uses the IkrMessageTypes namespace held in nsp.
 */
using System.Xml.Linq;
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.dto
{
    [ComVisible(false)]
    public class KlientInfoElem
    {
        private XNamespace nsp = "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1";
        public string TypKlienta { get; set; } = "PZS";
        public string KlientId { get; set; }
        public string JmenoUzivatele { get; set; }
        public OrganizaceInfoElem OrganizaceInfoElem { get; set; }
        public string IdentifikatorDatoveSchranky { get; set; }

        public KlientInfoElem()
        {
            // Created here so ToXElement emits an OrganizaceInfo element unless a caller sets this
            // property to null.
            OrganizaceInfoElem = new OrganizaceInfoElem();
        }

        public XElement ToXElement()
        {
            return new XElement(
                (XNamespace)"urn:cz:isvs:cssz:schemas:IkreDpnMessages:v1" + "KlientInfo",
                Element("TypKlienta", TypKlienta),
                Element("KlientId", KlientId),
                Element("JmenoUzivatele", JmenoUzivatele),
                OrganizaceInfoElem?.ToXElement(),
                Element("IdentifikatorDatoveSchranky", IdentifikatorDatoveSchranky)
            );
        }

        /// <summary>
        /// Returning null makes the XElement constructor skip the tag, so an unset KlientId
        /// produces no empty KlientId element.
        /// </summary>
        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
            {
                return new XElement(nsp + tagName, tagValue);
            }
            else
            {
                return null;
            }
        }
    }

    [ComVisible(false)]
    public class OrganizaceInfoElem
    {
        private XNamespace nsp = "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1";
        /// <summary>
        /// This default is sent unless the caller assigns another value. An empty string drops the
        /// ICO element.
        /// </summary>
        public string ICO { get; set; } = "12345678";
        public string NazevOrganizace { get; set; }
        public string VariabilniSymbol { get; set; }
        public string CisloCertifikatu { get; set; }

        public XElement ToXElement()
        {
            return new XElement(nsp + "OrganizaceInfo",
                Element("NazevOrganizace", NazevOrganizace),
                Element("ICO", ICO),
                Element("VariabilniSymbol", VariabilniSymbol),
                Element("CisloCertifikatu", CisloCertifikatu));
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
            {
                return new XElement(nsp + tagName, tagValue);
            }
            else
            {
                return null;
            }
        }
    }
}
