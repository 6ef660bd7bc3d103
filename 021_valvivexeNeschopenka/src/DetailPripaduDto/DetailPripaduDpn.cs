/*
 * A container read by XmlSerializer that nests Ossz, Pojistenec, Kontakt, Adresa, Zamestnani and
 * PracovniNeschopnost objects alongside plain string fields. ToXElement re-emits it as one
 * element, built from each nested object's own ToXElement plus the non-empty strings. Most nested
 * objects are created by initializers and so start non-null. Kontakt has no initializer. Any child
 * that yields null, or any string that is empty, is left out of the result.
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
    public class DetailPripaduDpn
    {
        #region Properties

        [XmlElement(ElementName = "cisloRozhodnuti")]
        public string CisloRozhodnuti
        {
            get; set;
        } = string.Empty;

        [XmlElement(ElementName = "ossz")]
        public Ossz Ossz { get; set; } = new Ossz();

        [XmlElement(ElementName = "pojistenec")]
        public Pojistenec Pojistenec { get; set; } = new Pojistenec();

        [XmlElement(ElementName = "spravcePojisteni")]
        public string SpravcePojisteni
        {
            get; set;
        }

        /// <summary>
        /// Kontakt stays null unless the deserializer or a caller sets it. ToXElement then omits
        /// the Kontakt element.
        /// </summary>
        [XmlElement(ElementName = "kontakt")]
        public Kontakt Kontakt
        {
            get; set;
        }

        [XmlElement(ElementName = "adresaMistaPobytu")]
        public Adresa AdresaMistaPobytu
        {
            get; set;
        } = new Adresa();

        [XmlElement(ElementName = "zamestnani")]
        public Zamestnani Zamestnani
        {
            get; set;
        } = new Zamestnani();

        [XmlElement(ElementName = "pracovniNeschopnost")]
        public PracovniNeschopnost PracovniNeschopnost
        {
            get; set;
        } = new PracovniNeschopnost();

        [XmlElement(ElementName = "stavPripadu")]
        public string StavPripadu
        {
            get; set;
        }

        [XmlElement(ElementName = "hospitalizaceOd")]
        public string HospitalizaceOd
        {
            get; set;
        }

        [XmlElement(ElementName = "hospitalizaceDo")]
        public string HospitalizaceDo
        {
            get; set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Children are emitted in the order of the XElement arguments below, so reordering those
        /// arguments changes the element order in the output.
        /// </summary>
        public XElement ToXElement(string tagName = "DetailPripaduDpn")
        {
            // For a null or empty tagName, the error is logged and null is returned when
            // ComStarter.AutoShowExceptions is set. Otherwise the error is thrown to the caller.
            if (String.IsNullOrEmpty(tagName))
            {
                ArgumentException ae = new ArgumentNullException("Parameter 'tagName' is null or empty.");
                if (ComStarter.AutoShowExceptions)
                {
                    Logger.Exception(ae, true);
                    return null;
                }
                throw ae;
            }
            try
            {
                XElement pn = null;
                // PracovniNeschopnost is written only when its datumNeschopenOd is non-null.
                // Otherwise pn stays null and the element is dropped.
                if (PracovniNeschopnost?.datumNeschopenOd != null)
                {
                    pn = PracovniNeschopnost?.ToXElement("PracovniNeschopnost");
                }
                // A nested ToXElement can return null (Adresa does when it fails). XElement
                // ignores null content, so a failing child simply disappears instead of aborting
                // the whole element.
                XElement ossz = Ossz?.ToXElement("Ossz");
                XElement pojistenec = Pojistenec?.ToXElement("Pojistenec");
                XElement kontakt = Kontakt?.ToXElement("Kontakt");
                XElement adresa = AdresaMistaPobytu?.ToXElement("AdresaPobytu");
                XElement zamestnani = Zamestnani?.ToXElement("Zamestnani");


                XElement cisloRozhodnuti = Element("CisloRozhodnuti", CisloRozhodnuti);
                XElement spravce = Element("SpravcePojisteni", SpravcePojisteni);
                XElement stav = Element("StavPripadu", StavPripadu);
                XElement hospitalizaceOd = Element("HospitalizaceOd", HospitalizaceOd);
                XElement hospitalizaceDo = Element("HospitalizaceDo", HospitalizaceDo);

                return new XElement(tagName, 
                    cisloRozhodnuti, 
                    ossz, 
                    spravce,
                    pojistenec, kontakt, adresa, zamestnani, 
                    pn, 
                    stav, 
                    hospitalizaceOd, hospitalizaceDo);
            }
            catch (Exception e)
            {
                // Any exception thrown while building still yields an element named tagName. It
                // holds only an Exception child carrying the message, so this path never returns
                // null.
                Logger.Exception(e, false);
                return new XElement(tagName,
                    new XElement("Exception", e.Message)
                );
            }
        }

        private XElement Element(string tagName, string tagValue)
        {
            return !String.IsNullOrEmpty(tagValue) ? new XElement(tagName, tagValue) : null;
        }
        #endregion
    }
}
