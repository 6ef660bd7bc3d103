/*
 * Holds an address read by XmlSerializer from lowercase element names and writes it back out under
 * a different set of capitalized element names through ToXElement. ToXElement passes each string
 * property through Element, which returns null for a null or empty value. XElement skips null
 * content, so blank fields produce no child element at all. PlatnostOd and PlatnostDo are filled
 * on read but are not part of the output.
 */
namespace valvivex.eNeschopenka.DetailPripaduDto
{
    using valvivex.eNeschopenka.logger;
    using System;
    using System.Runtime.InteropServices;
    using System.Xml.Linq;
    using System.Xml.Serialization;

    [ComVisible(false)]
    [Serializable]
    public class Adresa
    {
        #region Properties

        [XmlElement(ElementName = "ulice")]
        public string Ulice { get; set; }

        [XmlElement(ElementName = "cisloPopisne")]
        public string CisloPopisne { get; set; }


        [XmlElement(ElementName = "cisloOrientacni")]
        public string CisloOrientacni { get; set; }

        [XmlElement(ElementName = "nazevObce")]
        public string NazevObce { get; set; }

        [XmlElement(ElementName = "dodatek")]
        public string Dodatek { get; set; }

        [XmlElement(ElementName = "psc")]
        public string Psc { get; set; }


        [XmlElement(ElementName = "stat")]
        public string Stat { get; set; }

        [XmlElement(ElementName = "cisloDomu")]
        public string CisloDomu { get; set; }


        [XmlElement(ElementName = "nazevCastiObce")]
        public string NazevCastiObce { get; set; }

        [XmlElement(ElementName = "nazevMestskeCasti")]
        public string NazevMestskeCasti { get; set; }

        [XmlElement(ElementName = "nazevStatu")]
        public string NazevStatu { get; set; }

        [XmlElement(ElementName = "typAdresy")]
        public string TypAdresy { get; set; }

        [XmlElement(ElementName = "platnostOd")]
        public string PlatnostOd { get; set; }

        [XmlElement(ElementName = "platnostDo")]
        public string PlatnostDo { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Output names differ from input names in places: Psc becomes PostovniSmerovaciCislo, Stat
        /// becomes KodStatu and TypAdresy becomes NazevTypuAdresy. With every property empty, the
        /// result is an empty element named tagName.
        /// </summary>
        public XElement ToXElement(string tagName)
        {
            try
            {
                return new XElement(tagName,
                    Element("Ulice", Ulice),
                    Element("CisloPopisne", CisloPopisne),
                    Element("CisloOrientacni", CisloOrientacni),
                    Element("NazevObce", NazevObce),
                    Element("Dodatek", Dodatek),
                    Element("PostovniSmerovaciCislo", Psc),
                    Element("KodStatu", Stat),
                    Element("CisloDomu", CisloDomu),
                    Element("NazevCastiObce", NazevCastiObce),
                    Element("NazevMestskeCasti", NazevMestskeCasti),
                    Element("NazevStatu", NazevStatu),
                    Element("NazevTypuAdresy", TypAdresy)
                );
            }
            catch (Exception e)
            {
                // A null or empty tagName makes the XElement constructor throw. The exception is
                // logged here and the method returns null instead of rethrowing, so callers must
                // expect null.
                Logger.Exception(e, false);
            }

            return null;
        }

        private XElement Element(string tagName, string tagValue)
        {
            // Example: Ulice = "" gives null and no Ulice element, while Ulice = "Dlouhá" gives
            // <Ulice>Dlouhá</Ulice>.
            return !String.IsNullOrEmpty(tagValue) ? new XElement(tagName, tagValue) : null;
        }
        #endregion
    }
}
