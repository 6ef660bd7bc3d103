/*
 * Data objects for the detail of a case, each able to turn itself into an XElement tree through
 * its ToXElement method. Parents call their children's ToXElement with a tag name.
 * PracovniNeschopnost nests Lekar, UpresneniNeschopnosti and Vychazky, Vychazky nests
 * IntervalVychazek, KlientInfo nests OrganizaceInfo, and Hlavicka nests KlientInfo. Most classes
 * share a private Element helper that returns null for a null or empty value, and XElement.Add
 * ignores null, so such fields are left out instead of written as empty elements. Ossz,
 * Pojistenec, PracovniNeschopnost and Zamestnani catch exceptions while building, log them and
 * return null, which the parent's Add then also drops.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace valvivex.eNeschopenka.DetailPripaduDto
{
    /// <summary>
    /// One time interval inside Vychazky; unlike most fields here, CasOd and CasDo are always
    /// written, as empty elements when null, because ToXElement does not go through an Element
    /// helper.
    /// </summary>
    [Serializable, ComVisible(false)]
    public class IntervalVychazek : IDisposable
    {
        [XmlElement(ElementName = "CasOd")]
        public string Od { get; set; }

        [XmlElement(ElementName = "CasDo")]
        public string Do { get; set; }


        public void Dispose()
        {
        }

        public XElement ToXElement()
        {
            XElement intervalVychazek = new XElement("IntervalVychazek");
            intervalVychazek.Add(new XElement("CasOd", Od));
            intervalVychazek.Add(new XElement("CasDo", Do));
            return intervalVychazek;
        }

    }

    /// <summary>
    /// Client identity; the XmlElement attributes map Icpe to KlientId for XmlSerializer, and
    /// ToXElement writes the same KlientId tag.
    /// </summary>
    [Serializable, ComVisible(false)]
    public class KlientInfo
    {
        [XmlElement(ElementName = "KlientId")]
        public string Icpe { get; set; }

        [XmlElement(ElementName = "JmenoUzivatele")]
        public string JmenoUzivatele { get; set; }


        [XmlElement(ElementName = "OrganizaceInfo")]
        public OrganizaceInfo OrganizaceInfo { get; set; } = new OrganizaceInfo();

        public XElement ToXElement(string tagName = "KlientInfo")
        {
            XElement req = new XElement(tagName);
            req.Add(Element("KlientId", Icpe));
            req.Add(Element("JmenoUzivatele", JmenoUzivatele));
            // With OrganizaceInfo set to null the null-conditional yields null and Add appends
            // nothing.
            req.Add(OrganizaceInfo?.ToXElement("OrganizaceInfo"));
            return req;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
                return new XElement(tagName, tagValue);
            else
                return null;
        }

    }

    [ComVisible(false)]
    public class Kontakt
    {
        [XmlElement(ElementName = "Telefon")]
        public string Telefon { get; set; }

        public XElement ToXElement(string tagName = "Kontakt")
        {
            // Returns null rather than an empty Kontakt element when there is no phone, so a
            // parent adding the result gets nothing.
            if (string.IsNullOrEmpty(Telefon))
                return null;

            XElement req = new XElement(tagName);
            req.Add(new XElement("Telefon", Telefon));
            return req;
        }

    }

    [ComVisible(false)]
    public class Lekar
    {
        [XmlElement(ElementName = "NazevPZS")]
        public string NazevPZS { get; set; }

        [XmlElement(ElementName = "IcoPZS")]
        public string IcoPZS { get; set; }

        [XmlElement(ElementName = "IczPZS")]
        public string IczPZS { get; set; }

        [XmlElement(ElementName = "Icpe")]
        public string Icpe { get; set; }

        [XmlElement(ElementName = "JmenoLekare")]
        public string JmenoLekare { get; set; }


        /// <summary>
        /// No default tag: the caller picks it, as PracovniNeschopnost does with LekarVystavil,
        /// LekarPotvrdil, LekarRozhodl and LekarAktualni for the same shape; every child is
        /// optional.
        /// </summary>
        public XElement ToXElement(string tagName)
        {
            XElement lekar = new XElement(tagName);
            lekar.Add(Element("NazevPzs", NazevPZS));
            lekar.Add(Element("IcoPzs", IcoPZS));
            lekar.Add(Element("IczPzs", IczPZS));
            lekar.Add(Element("Icpe", Icpe));
            lekar.Add(Element("JmenoLekare", JmenoLekare));
            return lekar;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
                return new XElement(tagName, tagValue);
            else
                return null;
        }
    }

    [ComVisible(false)]
    public class OrganizaceInfo
    {
        public string icoPZS { get; set; }
        public string iczPZS { get; set; }
        public string nazevPZS { get; set; }

        public XElement ToXElement(string tagName = "OrganizaceInfo")
        {
            XElement req = new XElement(tagName);
            req.Add(Element("IcoPZS", icoPZS));
            req.Add(Element("IczPZS", iczPZS));
            req.Add(Element("NazevPZS", nazevPZS));
            return req;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }

    }

    [ComVisible(false)]
    public class Ossz
    {
        public string kod { get; set; }
        public string nazev { get; set; }

        public XElement ToXElement(string tagName = "Ossz")
        {
            try
            {
                // Kod and Nazev are written even when null, as empty elements; an exception is
                // logged and null returned so the parent omits the element.
                XElement ossz = new XElement(tagName);
                ossz.Add(new XElement("Kod", kod));
                ossz.Add(new XElement("Nazev", nazev));
                return ossz;
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return null;
            }
        }
    }

    [ComVisible(false)]
    public class Pojistenec
    {
        public string jmeno { get; set; }
        public string prijmeni { get; set; }
        public string titul { get; set; }
        public string datumNarozeni { get; set; }
        public string rodneCislo { get; set; }

        public XElement ToXElement(string tagName = "Pojistenec")
        {
            try
            {
                // All five personal fields are optional and left out when empty.
                XElement pojistenec = new XElement(tagName);
                pojistenec.Add(Element("Jmeno", jmeno));
                pojistenec.Add(Element("Prijmeni", prijmeni));
                pojistenec.Add(Element("Titul", titul));
                pojistenec.Add(Element("DatumNarozeni", datumNarozeni));
                pojistenec.Add(Element("RodneCislo", rodneCislo));
                return pojistenec;
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return null;
            }
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }

    }

    [ComVisible(false)]
    public class PracovniNeschopnost
    {
        public string datumVystaveniRozhodnuti { get; set; }
        public string datumVystaveniUkonceni { get; set; }
        public string datumVystaveniPotvrzeni { get; set; }
        public string datumNeschopenOd { get; set; }
        public string datumNeschopenDo { get; set; }
        public string datumPotvrzeni { get; set; }

        /// <summary>
        /// lekarVystavil and upresneniNeschopnosti start as instances, so their elements appear,
        /// possibly empty, unless set to null; the other Lekar fields and vychazky start null and
        /// are omitted until assigned.
        /// </summary>
        public Lekar lekarVystavil { get; set; } = new Lekar();

        public Lekar lekarPotvrdil { get; set; }
        public Lekar lekarRozhodl { get; set; }
        public Lekar lekarAktualni { get; set; }
        public string kodDiagnozy { get; set; }
        public string kodKonecneDiagnozy { get; set; }

        public UpresneniNeschopnosti upresneniNeschopnosti { get; set; } = new UpresneniNeschopnosti();

        public Vychazky vychazky { get; set; }

        public XElement ToXElement(string tagName = "PracovniNeschopnost")
        {
            // Without a start date the whole element is skipped: null is returned before any child
            // is built.
            if (string.IsNullOrEmpty(datumNeschopenOd))
                return null;

            try
            {
                XElement pn = new XElement(tagName);
                // The property datumVystaveniRozhodnuti is written under the tag DatumVystaveni,
                // and datumPotvrzeni under DatumPotvrzeniTrvani; child order follows the order of
                // these Add calls.
                pn.Add(Element("DatumVystaveni", datumVystaveniRozhodnuti));
                pn.Add(Element("DatumVystaveniUkonceni", datumVystaveniUkonceni));
                pn.Add(Element("DatumVystaveniPotvrzeni", datumVystaveniPotvrzeni));
                pn.Add(Element("DatumNeschopenOd", datumNeschopenOd));
                pn.Add(Element("DatumNeschopenDo", datumNeschopenDo));
                pn.Add(Element("DatumPotvrzeniTrvani", datumPotvrzeni));
                pn.Add(lekarVystavil?.ToXElement("LekarVystavil"));
                pn.Add(lekarPotvrdil?.ToXElement("LekarPotvrdil"));
                pn.Add(lekarRozhodl?.ToXElement("LekarRozhodl"));
                pn.Add(lekarAktualni?.ToXElement("LekarAktualni"));
                pn.Add(Element("KodDiagnozy", kodDiagnozy));
                pn.Add(Element("KodKonecneDiagnozy", kodKonecneDiagnozy));
                pn.Add(upresneniNeschopnosti?.ToXElement("UpresneniNeschopnosti"));
                pn.Add(vychazky?.ToXElement("Vychazky"));

                return pn;
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return null;
            }
        }
        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }
    }

    [ComVisible(false)]
    public class UpresneniNeschopnosti
    {
        public string kodDruhuNemoci { get; set; }
        public string pracovniUraz { get; set; }
        public string urazJinaOsoba { get; set; }
        public string alkoholOmamneLatky { get; set; }

        public XElement ToXElement(string tagName = "UpresneniNeschopnosti")
        {
            XElement req = new XElement(tagName);
            req.Add(Element("KodDruhuNemoci", kodDruhuNemoci));
            req.Add(Element("PracovniUraz", pracovniUraz));
            req.Add(Element("UrazJinaOsoba", urazJinaOsoba));
            req.Add(Element("AlkoholOmamneLatky", alkoholOmamneLatky));
            return req;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }
    }

    [ComVisible(false)]
    public class Vychazky
    {
        public string datumVychazekOd { get; set; }
        public string datumVychazekDo { get; set; }
        public bool individualniVychazky { get; set; }
        public List<IntervalVychazek> intervalVychazek { get; set; }

        /// <summary>
        /// Resets in place; the interval list is emptied but kept, so any code holding the same
        /// list instance sees it empty.
        /// </summary>
        public void Clear()
        {
            individualniVychazky = false;
            datumVychazekDo = null;
            datumVychazekOd = null;
            if (intervalVychazek != null)
            {
                intervalVychazek.Clear();
            }
        }

        public XElement ToXElement(string tagName = "Vychazky")
        {
            XElement vychazky = null;
            logger.Logger.Method();
            try
            {
                logger.Logger.Params();
                // individualniVychazky is a bool, so its ToString is never empty and
                // IndividualniVychazky is always written as True or False; the two dates are
                // omitted when empty.
                vychazky = new XElement(tagName, Element("DatumVychazkyOd", datumVychazekOd), Element("DatumVychazkyDo", datumVychazekDo), Element("IndividualniVychazky", individualniVychazky.ToString()));
                // Each interval is appended after the three fields in list order as an
                // IntervalVychazek element; a null list adds none.
                if (intervalVychazek != null)
                    foreach (var a in intervalVychazek)
                    {
                        vychazky.Add(a.ToXElement());
                    }

            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return vychazky;
            }
            return vychazky;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }

    }

    [ComVisible(false)]
    public class Zadost
    {
        public string Typ { get; set; }
        public string Cas { get; set; }
        public string Stav { get; set; }
        public string Poznamka { get; set; }

        public XElement ToXElement(string tagName = "Zadost")
        {
            // All four request fields are optional and left out when empty.
            XElement req = new XElement(tagName);
            req.Add(Element("Typ", Typ));
            req.Add(Element("Cas", Cas));
            req.Add(Element("Stav", Stav));
            req.Add(Element("Poznamka", Poznamka));
            return req;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (string.IsNullOrEmpty(tagValue))
                return null;

            return new XElement(tagName, tagValue);
        }

    }

    [ComVisible(false)]
    public class Zamestnani
    {
        public string IdZamestnani { get; set; }
        public string Nazev { get; set; }
        public string VariabilniSymbol { get; set; }
        public string Profese { get; set; }

        public XElement ToXElement(string tagName = "Zamestnani")
        {

            try
            {
                XElement zam = new XElement(tagName);
                zam.Add(Element("IdZamestnani", IdZamestnani));
                zam.Add(Element("Nazev", Nazev));
                zam.Add(Element("VariabilniSymbol", VariabilniSymbol));
                zam.Add(Element("Profese", Profese));
                // Adresa starts as a new instance (declared below the helper), so its ToXElement
                // result is added unless the property is set to null.
                zam.Add(Adresa?.ToXElement("Adresa"));
                return zam;
            }
            catch (Exception e)
            {
                logger.Logger.Exception(e, false);
                return null;
            }

        }

        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
                return new XElement(tagName, tagValue);
            else
                return null;
        }
        public Adresa Adresa { get; set; } = new Adresa();

    }





    [Serializable, ComVisible(false)]
    public class Hlavicka
    {
        [XmlElement(ElementName = "KlientInfo")]
        public KlientInfo KlientInfo { get; set; } = new KlientInfo();

        [XmlElement(ElementName = "TypPripadu")]
        public TypDetailu? TypDetailu { get; set; }

        [XmlElement(ElementName = "AktivniIcpe")]
        public string AktivniIcpe { get; set; }

        /// <summary>
        /// Default tag is OdpovedHlavicka, not the class name.
        /// </summary>
        public XElement ToXElement(string tagName = "OdpovedHlavicka")
        {
            XElement req = new XElement(tagName);
            req.Add(KlientInfo?.ToXElement("KlientInfo"));
            // When TypDetailu has no value, Nullable ToString gives an empty string, so TypPripadu
            // is omitted; otherwise its ToString text is written.
            req.Add(Element("TypPripadu", TypDetailu.ToString()));
            req.Add(Element("AktivniIcpe", AktivniIcpe));
            return req;
        }

        private XElement Element(string tagName, string tagValue)
        {
            if (!string.IsNullOrEmpty(tagValue))
                return new XElement(tagName, tagValue);
            else
                return null;
        }

    }
}
