namespace valvivex.eNeschopenka
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;

    /// <summary>
    /// Loader over the case-detail DTO, kept out of COM by the attribute. Every Load method works
    /// on the same model objects, so a later call sees and partly overwrites what an earlier call
    /// stored; in each catch the failure is handed to CsszException.FailException with code 11004.
    /// </summary>
    [ComVisible(false)]
    public class DetailPripaduLoader : Dtos.DetailPripadu
    {
        /// <summary>
        /// Returns the inner text of the first node matching the XPath, or null when nothing
        /// matches; an element that exists but is empty gives an empty string, not null.
        /// </summary>
        private string ParseXml(XmlDocument xml, string path)
        {
            return xml.SelectSingleNode(path)?.InnerText;
        }

        /// <summary>
        /// Same lookup with a fallback that is used only when the node is missing. Passing the
        /// field's current value therefore keeps it: a response without Jmeno leaves an earlier
        /// name in place, while an empty Jmeno element overwrites it with "".
        /// </summary>
        private string ParseXml(XmlDocument xml, string path, string vychoziHodnota)
        {
            return xml.SelectSingleNode(path)?.InnerText ?? vychoziHodnota;
        }

        /// <summary>
        /// Reads the full case detail response. It writes into the nested objects of
        /// OdpovedHlavicka and DetailPripaduEpn as they already stand and creates only Kontakt,
        /// lekarPotvrdil and lekarRozhodl when they are absent, plus a fresh lekarAktualni. Most
        /// fields are overwritten outright, so a missing element sets the field to null.
        /// </summary>
        protected internal void LoadPripad(XmlDocument xml)
        {
            // Entry trace with the whole incoming XML as a parameter, so OuterXml of the response
            // is built on every call.
            logger.Logger.MethodAndTrace(
                    new logger.LoggerParams("xml", xml.OuterXml?.ToString())
                );

            // Any exception from the reads is passed to FailException; the closing ResultAndTrace
            // runs only if that call returns instead of throwing.
            try
            {
                // Header fields come from the first KlientInfo element in the response; its
                // OrganizaceInfo object is written to without being created here, so it has to
                // exist on the model already.
                var odpovedHlavicka = OdpovedHlavicka.KlientInfo;
                odpovedHlavicka.OrganizaceInfo.nazevPZS = ParseXml(xml, ".//*/KlientInfo/OrganizaceInfo/NazevOrganizace");
                odpovedHlavicka.OrganizaceInfo.iczPZS = ParseXml(xml, ".//*/KlientInfo/OrganizaceInfo/ICZ");
                odpovedHlavicka.OrganizaceInfo.icoPZS = ParseXml(xml, ".//*/KlientInfo/OrganizaceInfo/ICO");
                odpovedHlavicka.Icpe = ParseXml(xml, ".//*/KlientInfo/KlientId");
                odpovedHlavicka.JmenoUzivatele = ParseXml(xml, ".//*/KlientInfo/JmenoUzivatele");

                // epnData refers to the same DetailPripaduEpn object, so every write through it
                // changes the shared model.
                var epnData = DetailPripaduEpn;
                epnData.Ossz.kod = ParseXml(xml, ".//*/Ossz/Kod");
                epnData.Ossz.nazev = ParseXml(xml, ".//*/Ossz/Nazev");
                // The insurance administrator is set to a fixed code here instead of being read;
                // the submission loaders read it from SpravcePojisteni.
                epnData.SpravcePojisteni = "101";
                epnData.Pojistenec.jmeno = ParseXml(xml, ".//*/Pojistenec/Jmeno");
                epnData.Pojistenec.prijmeni = ParseXml(xml, ".//*/Pojistenec/Prijmeni");
                // Both branches write rodneCislo: when a response carries both RodneCislo and
                // EvidencniCisloPojistence the second one wins, and when neither is present the
                // previous value stays.
                if (xml.SelectSingleNode(".//*/Pojistenec/RodneCislo") != null)
                {
                    epnData.Pojistenec.rodneCislo = ParseXml(xml, ".//*/Pojistenec/RodneCislo");
                }
                // This second check runs after the first, which is why the insurance record number
                // takes precedence over the birth number.
                if (xml.SelectSingleNode(".//*/Pojistenec/EvidencniCisloPojistence") != null)
                {
                    epnData.Pojistenec.rodneCislo = ParseXml(xml, ".//*/Pojistenec/EvidencniCisloPojistence");
                }

                epnData.Pojistenec.datumNarozeni = ParseXml(xml, ".//*/Pojistenec/DatumNarozeni");
                // The residence address is read only when CisloPopisne exists; an address without
                // it leaves every address field as before, while inside the block each missing
                // part becomes null.
                if (xml.SelectSingleNode(".//*/AdresaPobytu/CisloPopisne") != null)
                {
                    epnData.AdresaMistaPobytu.Ulice = ParseXml(xml, ".//*/AdresaPobytu/Ulice");
                    epnData.AdresaMistaPobytu.CisloPopisne = ParseXml(xml, ".//*/AdresaPobytu/CisloPopisne");
                    epnData.AdresaMistaPobytu.CisloOrientacni = ParseXml(xml, ".//*/AdresaPobytu/CisloOrientacni");
                    epnData.AdresaMistaPobytu.CisloDomu = ParseXml(xml, ".//*/AdresaPobytu/CisloDomu");
                    epnData.AdresaMistaPobytu.NazevCastiObce = ParseXml(xml, ".//*/AdresaPobytu/NazevCastiObce");
                    epnData.AdresaMistaPobytu.NazevMestskeCasti = ParseXml(xml, ".//*/AdresaPobytu/NazevMestskeCasti");
                    epnData.AdresaMistaPobytu.NazevObce = ParseXml(xml, ".//*/AdresaPobytu/NazevObce");
                    epnData.AdresaMistaPobytu.Psc = ParseXml(xml, ".//*/AdresaPobytu/PostovniSmerovaciCislo");
                    epnData.AdresaMistaPobytu.Stat = ParseXml(xml, ".//*/AdresaPobytu/KodStatu");
                    epnData.AdresaMistaPobytu.NazevStatu = ParseXml(xml, ".//*/AdresaPobytu/NazevStatu");
                    epnData.AdresaMistaPobytu.TypAdresy = ParseXml(xml, ".//*/AdresaPobytu/NazevTypuAdresy");
                }

                // Kontakt is created only when a phone number is present, so it can stay null for
                // later readers.
                if (xml.SelectSingleNode(".//*/Pojistenec/Kontakt/Telefon") != null)
                {
                    epnData.Kontakt ??= new DetailPripaduDto.Kontakt();
                    epnData.Kontakt.Telefon = ParseXml(xml, ".//*/Pojistenec/Kontakt/Telefon");
                }

                // Employment and its address are read without a presence check; each absent
                // element becomes null.
                epnData.Zamestnani.IdZamestnani = ParseXml(xml, ".//*/Zamestnani/IdZamestnani");
                epnData.Zamestnani.Nazev = ParseXml(xml, ".//*/Zamestnani/Nazev");
                epnData.Zamestnani.VariabilniSymbol = ParseXml(xml, ".//*/Zamestnani/VariabilniSymbol");
                epnData.Zamestnani.Profese = ParseXml(xml, ".//*/Zamestnani/Profese");
                epnData.Zamestnani.Adresa.Ulice = ParseXml(xml, ".//*/Zamestnani/Adresa/Ulice");
                epnData.Zamestnani.Adresa.CisloPopisne = ParseXml(xml, ".//*/Zamestnani/Adresa/CisloPopisne");
                epnData.Zamestnani.Adresa.CisloOrientacni = ParseXml(xml, ".//*/Zamestnani/Adresa/CisloOrientacni");
                epnData.Zamestnani.Adresa.Psc = ParseXml(xml, ".//*/Zamestnani/Adresa/PostovniSmerovaciCislo");
                epnData.Zamestnani.Adresa.NazevObce = ParseXml(xml, ".//*/Zamestnani/Adresa/NazevObce");
                epnData.Zamestnani.Adresa.Stat = ParseXml(xml, ".//*/Zamestnani/Adresa/KodStatu");
                epnData.Zamestnani.Adresa.Dodatek = ParseXml(xml, ".//*/Zamestnani/Adresa/Dodatek");

                // Issue, start, end and confirmation dates of the incapacity; the response element
                // DatumPotvrzeniTrvani is stored in datumPotvrzeni.
                epnData.PracovniNeschopnost.datumVystaveniRozhodnuti = ParseXml(xml, ".//*/PracovniNeschopnost/DatumVystaveni");
                epnData.PracovniNeschopnost.datumNeschopenOd = ParseXml(xml, ".//*/PracovniNeschopnost/DatumNeschopenOd");
                epnData.PracovniNeschopnost.datumVystaveniUkonceni = ParseXml(xml, ".//*/PracovniNeschopnost/DatumVystaveniUkonceni");
                epnData.PracovniNeschopnost.datumNeschopenDo = ParseXml(xml, ".//*/PracovniNeschopnost/DatumNeschopenDo");
                epnData.PracovniNeschopnost.datumVystaveniPotvrzeni = ParseXml(xml, ".//*/PracovniNeschopnost/DatumVystaveniPotvrzeni");
                epnData.PracovniNeschopnost.datumPotvrzeni = ParseXml(xml, ".//*/PracovniNeschopnost/DatumPotvrzeniTrvani");

                // lekarVystavil is not created here, so it must exist on the model before this
                // runs.
                epnData.PracovniNeschopnost.lekarVystavil.Icpe = ParseXml(xml, ".//*/PracovniNeschopnost/LekarVystavil/Icpe");
                epnData.PracovniNeschopnost.lekarVystavil.NazevPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarVystavil/NazevPzs");
                epnData.PracovniNeschopnost.lekarVystavil.IcoPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarVystavil/IcoPzs");
                epnData.PracovniNeschopnost.lekarVystavil.IczPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarVystavil/IczPzs");
                epnData.PracovniNeschopnost.lekarVystavil.JmenoLekare = ParseXml(xml, ".//*/PracovniNeschopnost/LekarVystavil/JmenoLekare");
                // The confirming and deciding doctors are filled only when their elements exist;
                // an existing object is reused, otherwise a new one is made.
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/LekarPotvrdil") != null)
                {
                    epnData.PracovniNeschopnost.lekarPotvrdil ??= new DetailPripaduDto.Lekar();
                    epnData.PracovniNeschopnost.lekarPotvrdil.Icpe = ParseXml(xml, ".//*/PracovniNeschopnost/LekarPotvrdil/Icpe");
                    epnData.PracovniNeschopnost.lekarPotvrdil.NazevPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarPotvrdil/NazevPzs");
                    epnData.PracovniNeschopnost.lekarPotvrdil.IcoPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarPotvrdil/IcoPzs");
                    epnData.PracovniNeschopnost.lekarPotvrdil.IczPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarPotvrdil/IczPzs");
                    epnData.PracovniNeschopnost.lekarPotvrdil.JmenoLekare = ParseXml(xml, ".//*/PracovniNeschopnost/LekarPotvrdil/JmenoLekare");
                }
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/LekarRozhodl") != null)
                {
                    epnData.PracovniNeschopnost.lekarRozhodl ??= new DetailPripaduDto.Lekar();
                    epnData.PracovniNeschopnost.lekarRozhodl.Icpe = ParseXml(xml, ".//*/PracovniNeschopnost/LekarRozhodl/Icpe");
                    epnData.PracovniNeschopnost.lekarRozhodl.NazevPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarRozhodl/NazevPzs");
                    epnData.PracovniNeschopnost.lekarRozhodl.IcoPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarRozhodl/IcoPzs");
                    epnData.PracovniNeschopnost.lekarRozhodl.IczPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarRozhodl/IczPzs");
                    epnData.PracovniNeschopnost.lekarRozhodl.JmenoLekare = ParseXml(xml, ".//*/PracovniNeschopnost/LekarRozhodl/JmenoLekare");
                }

                // lekarAktualni is always replaced with a new object, so no field from an earlier
                // load survives; a missing element leaves that field null.
                epnData.PracovniNeschopnost.lekarAktualni =
                    new DetailPripaduDto.Lekar()
                    {
                        Icpe = ParseXml(xml, ".//*/PracovniNeschopnost/LekarAktualni/Icpe"),
                        NazevPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarAktualni/NazevPzs"),
                        IcoPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarAktualni/IcoPzs"),
                        IczPZS = ParseXml(xml, ".//*/PracovniNeschopnost/LekarAktualni/IczPzs"),
                        JmenoLekare = ParseXml(xml, ".//*/PracovniNeschopnost/LekarAktualni/JmenoLekare")
                    };

                // Initial diagnosis, overwritten and null when absent; the final diagnosis below
                // may fall back to it.
                epnData.PracovniNeschopnost.kodDiagnozy = ParseXml(xml, ".//*/PracovniNeschopnost/KodDiagnozy");
                // The final diagnosis is set only when a deciding doctor exists: it is
                // KodKonecneDiagnozy when present, else the initial code. For example KodDiagnozy
                // "X1" with no KodKonecneDiagnozy gives kodKonecneDiagnozy "X1". Without
                // LekarRozhodl the field is left untouched.
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/LekarRozhodl") != null)
                {
                    epnData.PracovniNeschopnost.kodKonecneDiagnozy = ParseXml(xml, ".//*/PracovniNeschopnost/KodKonecneDiagnozy");
                    // This check follows the assignment: a missing element first stores null,
                    // which is then replaced by kodDiagnozy.
                    if (xml.SelectSingleNode(".//*/PracovniNeschopnost/KodKonecneDiagnozy") == null)
                    {
                        epnData.PracovniNeschopnost.kodKonecneDiagnozy = epnData.PracovniNeschopnost.kodDiagnozy;
                    }
                }

                // The refinement flags are stored as raw text; nothing here turns them into
                // booleans.
                epnData.PracovniNeschopnost.upresneniNeschopnosti.kodDruhuNemoci = ParseXml(xml, ".//*/PracovniNeschopnost/UpresneniNeschopnosti/KodDruhuNemoci");
                epnData.PracovniNeschopnost.upresneniNeschopnosti.pracovniUraz = ParseXml(xml,
                    ".//*/PracovniNeschopnost/UpresneniNeschopnosti/PracovniUraz");
                epnData.PracovniNeschopnost.upresneniNeschopnosti.urazJinaOsoba = ParseXml(xml,
                    ".//*/PracovniNeschopnost/UpresneniNeschopnosti/UrazJinaOsoba");
                epnData.PracovniNeschopnost.upresneniNeschopnosti.alkoholOmamneLatky =
                    ParseXml(xml, ".//*/PracovniNeschopnost/UpresneniNeschopnosti/AlkoholOmamneLatky");
                // Excursions are read through LoadVychazky only when Vychazky exists; otherwise
                // the current vychazky object is left as it is.
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/Vychazky") !=
                    null)
                {
                    LoadVychazky(xml, epnData);
                }

                // Case state as text, null when absent.
                epnData.StavPripadu = ParseXml(xml, ".//*/StavPripadu");

                //Výsledek načtení zadostí
                OdpovedHlavicka.AktivniIcpe =
                    ParseXml(xml, "Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/AktivniIcpe");

                if (xml.SelectNodes("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/Zadosti") != null)
                {
                    // The list is created only when missing; new requests are appended after any
                    // entries it already holds.
                    Zadosti ??= new List<DetailPripaduDto.Zadost>();

                    // Each Zadosti element becomes one Zadost, in document order; the loop
                    // variable is cast to XmlElement.
                    foreach (XmlElement node in xml
                        .SelectNodes("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/Zadosti"))
                    {
                        // Child names are matched case-sensitively: Typ and Cas are capitalized
                        // while stav and poznamka are lower case, and a missing child gives null.
                        var zadost = new DetailPripaduDto.Zadost
                        {
                            Typ = node.SelectSingleNode("Typ")?.InnerText,
                            Cas = node.SelectSingleNode("Cas")?.InnerText,
                            Stav = node.SelectSingleNode("stav")?.InnerText,
                            Poznamka = node.SelectSingleNode("poznamka")?.InnerText
                        };

                        //Nastavení zadostí
                        this.Zadosti.Add(zadost);
                    }


                }
            }
            catch (Exception e)
            {
                // The message text tells the case-detail read apart from the submission reads,
                // which all share the same code.
                CsszException.FailException(e, 11004, "Chyba při čtení detailu pripadu", new StackTrace(true));
            }

            // Exit trace, also reached after a caught failure when FailException returns.
            logger.Logger.ResultAndTrace();
        }

        /// <summary>
        /// Shared core for the RDPN submission readers, called by LoadRdpn1 and LoadRdpn3; it does
        /// no logging of its own. Most fields use the fallback overload, so a submission that omits
        /// an element keeps what an earlier load stored. Ossz.kod and SpravcePojisteni are
        /// overwritten and become null when absent.
        /// </summary>
        internal void LoadRdpn(XmlDocument xml)
        {
            try
            {
                var epnData = DetailPripaduEpn;
                //Ossz
                epnData.Ossz.kod = ParseXml(xml, ".//*/KodSSZ");
                // Správce pojištění
                epnData.SpravcePojisteni = ParseXml(xml, ".//*/SpravcePojisteni");
                // Each personal field falls back to its current value: a submission with only
                // Prijmeni updates the surname and leaves name, birth number and birth date as
                // loaded before.
                epnData.Pojistenec.jmeno = ParseXml(xml, ".//*/Pojistenec/Jmeno", epnData.Pojistenec.jmeno);
                epnData.Pojistenec.prijmeni = ParseXml(xml, ".//*/Pojistenec/Prijmeni", epnData.Pojistenec.prijmeni);
                epnData.Pojistenec.rodneCislo = ParseXml(xml, ".//*/Pojistenec/RodneCislo", epnData.Pojistenec.rodneCislo);
                epnData.Pojistenec.datumNarozeni = ParseXml(xml, ".//*/Pojistenec/DatumNarozeni", epnData.Pojistenec.datumNarozeni);

                // The phone is replaced only when present, with Kontakt created on demand as in
                // LoadPripad.
                if (xml.SelectSingleNode(".//*/Pojistenec/Kontakt/Telefon") != null)
                {
                    epnData.Kontakt ??= new DetailPripaduDto.Kontakt();
                    epnData.Kontakt.Telefon = ParseXml(xml, ".//*/Pojistenec/Kontakt/Telefon");
                }

                // Adresa místa pobytu
                if (xml.SelectSingleNode(".//*/AdresaMistaPobytu") != null)
                {
                    // This block runs only when the response has AdresaMistaPobytu, a different
                    // element name from the AdresaPobytu read by LoadPripad; each part keeps its
                    // previous value when missing.
                    epnData.AdresaMistaPobytu.Ulice = ParseXml(xml, ".//*/AdresaMistaPobytu/Ulice", epnData.AdresaMistaPobytu.Ulice);
                    epnData.AdresaMistaPobytu.CisloPopisne = ParseXml(xml, ".//*/AdresaMistaPobytu/CisloPopisne", epnData.AdresaMistaPobytu.CisloPopisne);
                    epnData.AdresaMistaPobytu.CisloOrientacni = ParseXml(xml, ".//*/AdresaMistaPobytu/CisloOrientacni", epnData.AdresaMistaPobytu.CisloOrientacni);
                    epnData.AdresaMistaPobytu.NazevObce = ParseXml(xml, ".//*/AdresaMistaPobytu/NazevObce", epnData.AdresaMistaPobytu.NazevObce);
                    epnData.AdresaMistaPobytu.Psc = ParseXml(xml, ".//*/AdresaMistaPobytu/PostovniSmerovaciCislo", epnData.AdresaMistaPobytu.Psc);
                    epnData.AdresaMistaPobytu.Stat = ParseXml(xml, ".//*/AdresaMistaPobytu/KodStatu", epnData.AdresaMistaPobytu.Stat);
                    epnData.AdresaMistaPobytu.Dodatek = ParseXml(xml, ".//*/AdresaMistaPobytu/Dodatek", epnData.AdresaMistaPobytu.Dodatek);
                }

                //Zaměstnání
                if (xml.SelectSingleNode(".//*/Zamestnani") != null)
                {
                    // Employment fields fall back to current values; the Zamestnani guard above
                    // means a submission without that element leaves them all unchanged.
                    epnData.Zamestnani.IdZamestnani = ParseXml(xml, ".//*/Zamestnani/IdZamestnani", epnData.Zamestnani.IdZamestnani);
                    epnData.Zamestnani.Nazev = ParseXml(xml, ".//*/Zamestnani/Nazev", epnData.Zamestnani.Nazev);
                    epnData.Zamestnani.VariabilniSymbol = ParseXml(xml, ".//*/Zamestnani/VariabilniSymbol", epnData.Zamestnani.VariabilniSymbol);
                    epnData.Zamestnani.Profese = ParseXml(xml, ".//*/Zamestnani/Profese", epnData.Zamestnani.Profese);
                    // Nested guard: without Adresa under Zamestnani only the employment fields
                    // above are touched.
                    if (xml.SelectSingleNode(".//*/Zamestnani/Adresa") != null)
                    {
                        epnData.Zamestnani.Adresa.Ulice = ParseXml(xml, ".//*/Zamestnani/Adresa/Ulice", epnData.Zamestnani.Adresa.Ulice);
                        epnData.Zamestnani.Adresa.CisloPopisne = ParseXml(xml, ".//*/Zamestnani/Adresa/CisloPopisne", epnData.Zamestnani.Adresa.CisloPopisne);
                        epnData.Zamestnani.Adresa.CisloOrientacni = ParseXml(xml, ".//*/Zamestnani/Adresa/CisloOrientacni", epnData.Zamestnani.Adresa.CisloOrientacni);
                        epnData.Zamestnani.Adresa.NazevObce = ParseXml(xml, ".//*/Zamestnani/Adresa/NazevObce", epnData.Zamestnani.Adresa.NazevObce);
                        epnData.Zamestnani.Adresa.Psc = ParseXml(xml, ".//*/Zamestnani/Adresa/PostovniSmerovaciCislo", epnData.Zamestnani.Adresa.Psc);
                        epnData.Zamestnani.Adresa.Stat = ParseXml(xml, ".//*/Zamestnani/Adresa/KodStatu", epnData.Zamestnani.Adresa.Stat);
                        epnData.Zamestnani.Adresa.Dodatek = ParseXml(xml, ".//*/Zamestnani/Adresa/Dodatek", epnData.Zamestnani.Adresa.Dodatek);
                    };
                }

                // DatumVystaveni is stored in datumVystaveniRozhodnuti here; like the start date
                // and the diagnosis it keeps the previous value when absent.
                epnData.PracovniNeschopnost.datumVystaveniRozhodnuti = ParseXml(xml, ".//*/PracovniNeschopnost/DatumVystaveni",
                    epnData.PracovniNeschopnost.datumVystaveniRozhodnuti);
                epnData.PracovniNeschopnost.datumNeschopenOd = ParseXml(xml, ".//*/PracovniNeschopnost/DatumNeschopenOd",
                    epnData.PracovniNeschopnost.datumNeschopenOd);
                epnData.PracovniNeschopnost.kodDiagnozy = ParseXml(xml, ".//*/PracovniNeschopnost/KodDiagnozy", epnData.PracovniNeschopnost.kodDiagnozy);

                // Unlike LoadPripad, the refinement flags are read only when their parent element
                // exists, but inside the block the plain overload is used, so a missing flag
                // becomes null.
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/UpresneniNeschopnosti") != null)
                {
                    epnData.PracovniNeschopnost.upresneniNeschopnosti.kodDruhuNemoci = ParseXml(xml,
                        ".//*/PracovniNeschopnost/UpresneniNeschopnosti/KodDruhuNemoci");
                    epnData.PracovniNeschopnost.upresneniNeschopnosti.pracovniUraz = ParseXml(xml,
                        ".//*/PracovniNeschopnost/UpresneniNeschopnosti/PracovniUraz");
                    epnData.PracovniNeschopnost.upresneniNeschopnosti.urazJinaOsoba = ParseXml(xml,
                        ".//*/PracovniNeschopnost/UpresneniNeschopnosti/UrazJinaOsoba");
                    epnData.PracovniNeschopnost.upresneniNeschopnosti.alkoholOmamneLatky =
                        ParseXml(xml, ".//*/PracovniNeschopnost/UpresneniNeschopnosti/AlkoholOmamneLatky");
                }

                // Vycházky
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/Vychazky") !=
                    null)
                {
                    // Same helper as in LoadPripad, so intervals are appended to any list already
                    // on the model.
                    LoadVychazky(xml, epnData);
                }
                else
                {
                    // Without Vychazky the excursions are cleared, unless the serialized response
                    // contains the text PodaniRdpn3; then earlier excursions are kept. The test is
                    // a plain substring search over the whole XML, so that text in an element name
                    // or in a value both count.
                    if (!xml.OuterXml.Contains("PodaniRdpn3"))
                    {
                        epnData.PracovniNeschopnost.vychazky = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Same code as the other loaders; LoadRdpn1 and LoadRdpn3 call this method inside
                // their own try blocks.
                CsszException.FailException(e, 11004, "Chyba při čtení detailu podání RDPN", new StackTrace(true));
            }
        }

        /// <summary>
        /// Fills excursions from the Vychazky element. The vychazky object is reused when present
        /// and its two dates are overwritten, null when absent. Each IntervalVychazek is appended
        /// to the interval list, which is created on first use; intervals already in the list are
        /// not removed.
        /// </summary>
        private void LoadVychazky(XmlDocument xml, DetailPripaduDto.DetailPripaduDpn with)
        {
            with.PracovniNeschopnost.vychazky ??= new DetailPripaduDto.Vychazky();
            with.PracovniNeschopnost.vychazky.datumVychazekOd = ParseXml(xml, ".//*/PracovniNeschopnost/Vychazky/DatumVychazkyOd");
            with.PracovniNeschopnost.vychazky.datumVychazekDo = ParseXml(xml, ".//*/PracovniNeschopnost/Vychazky/DatumVychazkyDo");
            // SelectNodes returns the intervals in document order, so the list keeps the order of
            // the response.
            foreach (XmlNode node in xml.SelectNodes(".//*/PracovniNeschopnost/Vychazky/IntervalVychazek"))
            {
                // Times start as empty strings rather than null, so an interval missing CasOd or
                // CasDo still appears with "" in that slot.
                var item = new DetailPripaduDto.IntervalVychazek() { Od = "", Do = "" };
                if (node.SelectSingleNode("CasOd") != null)
                {
                    item.Od = node.SelectSingleNode("CasOd").InnerText;
                }

                if (node.SelectSingleNode("CasDo") != null)
                {
                    item.Do = node.SelectSingleNode("CasDo").InnerText;
                }

                (with.PracovniNeschopnost.vychazky.intervalVychazek ??= new List<DetailPripaduDto.IntervalVychazek>()).Add(item);
            }
        }

        protected internal void LoadRdpn1(XmlDocument xml)
        {
            // Entry trace as in LoadPripad; LoadRdpn does not log, so this is the only trace for
            // the whole read.
            logger.Logger.MethodAndTrace(
                    new logger.LoggerParams("xml", xml.OuterXml?.ToString())
                );

            try
            {
                //Nemuselo by tam být
                if (xml.SelectSingleNode("Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo") != null)
                {
                    // The header fields are overwritten, and a missing part becomes null once the
                    // KlientInfo check has passed.
                    var odpovedHlavicka = OdpovedHlavicka.KlientInfo;
                    odpovedHlavicka.OrganizaceInfo.nazevPZS = ParseXml(xml, ".//*/OrganizaceInfo/NazevOrganizace");
                    odpovedHlavicka.OrganizaceInfo.iczPZS = ParseXml(xml, ".//*/OrganizaceInfo/ICZ");
                    odpovedHlavicka.OrganizaceInfo.icoPZS = ParseXml(xml, ".//*/OrganizaceInfo/ICO");
                    odpovedHlavicka.Icpe = ParseXml(xml, ".//*/KlientId");
                    odpovedHlavicka.JmenoUzivatele = ParseXml(xml, ".//*/JmenoUzivatele");
                }

                // LoadRdpn has its own catch: if FailException returns there, this method goes on
                // to the doctor fields, and if it throws, this method's catch receives it.
                LoadRdpn(xml);

                var lekarVystavilNode = ".//*/PracovniNeschopnost/LekarVystavil";
                var praN = DetailPripaduEpn.PracovniNeschopnost;
                // The issuing doctor's organisation fields are overwritten and become null when
                // absent, while Icpe and JmenoLekare keep the values already loaded when the
                // submission omits them.
                praN.lekarVystavil.NazevPZS = ParseXml(xml, lekarVystavilNode + "/NazevPzs");
                praN.lekarVystavil.IcoPZS = ParseXml(xml, lekarVystavilNode + "/IcoPzs");
                praN.lekarVystavil.IczPZS = ParseXml(xml, lekarVystavilNode + "/IczPzs");
                praN.lekarVystavil.Icpe = ParseXml(xml, lekarVystavilNode + "/Icpe", praN.lekarVystavil.Icpe);
                praN.lekarVystavil.JmenoLekare = ParseXml(xml, lekarVystavilNode + "/JmenoLekare", praN.lekarVystavil.JmenoLekare);
            }
            catch (Exception e)
            {
                CsszException.FailException(e, 11004, "Chyba při čtení detailu podání RDPN", new StackTrace(true));
            }

            logger.Logger.ResultAndTrace();
        }

        /// <summary>
        /// Reads the closing RDPN submission: the shared LoadRdpn fields first, then end dates,
        /// final diagnosis and the deciding doctor. If the response text contains PodaniRdpn3,
        /// LoadRdpn keeps earlier excursions when this submission has none.
        /// </summary>
        protected internal void LoadRdpn3(XmlDocument xml)
        {
            logger.Logger.MethodAndTrace(
                    new logger.LoggerParams("xml", xml.OuterXml?.ToString())
                );

            try
            {
                LoadRdpn(xml);

                var praN = DetailPripaduEpn.PracovniNeschopnost;
                var praNNode = ".//*/PracovniNeschopnost";
                // End dates and final diagnosis are overwritten without fallback, and unlike
                // LoadPripad nothing copies kodDiagnozy when KodKonecneDiagnozy is missing.
                praN.datumVystaveniUkonceni = ParseXml(xml, praNNode + "/DatumVystaveniUkonceni");
                praN.datumNeschopenDo = ParseXml(xml, praNNode + "/DatumNeschopenDo");
                praN.kodKonecneDiagnozy = ParseXml(xml, praNNode + "/KodKonecneDiagnozy");

                // The deciding doctor object is created on demand; all five fields are overwritten
                // and become null when missing.
                if (xml.SelectSingleNode(praNNode + "/LekarRozhodl") != null)
                {
                    praN.lekarRozhodl ??= new DetailPripaduDto.Lekar();
                    praN.lekarRozhodl.NazevPZS = ParseXml(xml, praNNode + "/LekarRozhodl/NazevPzs");
                    praN.lekarRozhodl.IcoPZS = ParseXml(xml, praNNode + "/LekarRozhodl/IcoPzs");
                    praN.lekarRozhodl.IczPZS = ParseXml(xml, praNNode + "/LekarRozhodl/IczPzs");
                    praN.lekarRozhodl.Icpe = ParseXml(xml, praNNode + "/LekarRozhodl/Icpe");
                    praN.lekarRozhodl.JmenoLekare = ParseXml(xml, praNNode + "/LekarRozhodl/JmenoLekare");
                }
            }
            catch (Exception e)
            {
                CsszException.FailException(e, 11004, "Chyba při čtení detailu podání RDPN", new StackTrace(true));
            }

            logger.Logger.ResultAndTrace();
        }

        /// <summary>
        /// Reads a confirmation-of-duration submission. It is the only loader that creates Ossz,
        /// Pojistenec and PracovniNeschopnost when they are null, so it can run on a model that
        /// earlier loads have not filled. Fields read with the fallback overload keep earlier
        /// values; Ossz.kod, the two dates and the doctor fields are overwritten.
        /// </summary>
        protected internal void LoadPTDPN(XmlDocument xml)
        {
            logger.Logger.MethodAndTrace(
                    new logger.LoggerParams("xml", xml.OuterXml?.ToString())
                );

            try
            {
                // Ossz is created when null before its code is written; the code itself has no
                // fallback and becomes null when KodSSZ is absent.
                DetailPripaduEpn.Ossz ??= new DetailPripaduDto.Ossz();
                DetailPripaduEpn.Ossz.kod = ParseXml(xml, ".//*/KodSSZ");
                DetailPripaduEpn.SpravcePojisteni = ParseXml(xml, ".//*/SpravcePojisteni", DetailPripaduEpn.SpravcePojisteni);
                DetailPripaduEpn.Pojistenec ??= new DetailPripaduDto.Pojistenec();
                DetailPripaduEpn.Pojistenec.jmeno = ParseXml(xml, ".//*/Pojistenec/Jmeno", DetailPripaduEpn.Pojistenec.jmeno);
                DetailPripaduEpn.Pojistenec.prijmeni = ParseXml(xml, ".//*/Pojistenec/Prijmeni", DetailPripaduEpn.Pojistenec.prijmeni);
                DetailPripaduEpn.Pojistenec.rodneCislo = ParseXml(xml, ".//*/Pojistenec/RodneCislo", DetailPripaduEpn.Pojistenec.rodneCislo);
                DetailPripaduEpn.Pojistenec.datumNarozeni = ParseXml(xml, ".//*/Pojistenec/DatumNarozeni", DetailPripaduEpn.Pojistenec.datumNarozeni);
                if (xml.SelectSingleNode(".//*/Pojistenec/Kontakt/Telefon") != null)
                {
                    DetailPripaduEpn.Kontakt ??= new DetailPripaduDto.Kontakt();
                    DetailPripaduEpn.Kontakt.Telefon = ParseXml(xml, ".//*/Pojistenec/Kontakt/Telefon");
                }

                DetailPripaduEpn.PracovniNeschopnost ??= new DetailPripaduDto.PracovniNeschopnost();
                // Here DatumVystaveni feeds datumVystaveniPotvrzeni, whereas LoadPripad and
                // LoadRdpn store the same element name in datumVystaveniRozhodnuti;
                // DatumVystaveniKeDni becomes datumPotvrzeni.
                DetailPripaduEpn.PracovniNeschopnost.datumVystaveniPotvrzeni =
                    ParseXml(xml, ".//*/PracovniNeschopnost/DatumVystaveni");
                DetailPripaduEpn.PracovniNeschopnost.datumPotvrzeni = ParseXml(xml,
                    ".//*/PracovniNeschopnost/DatumVystaveniKeDni");
                // XPath names are case-sensitive: this block asks for NazevPZS and IcoPZS in upper
                // case while IczPzs is mixed case, so the response must use exactly these
                // spellings for the fields to be filled.
                if (xml.SelectSingleNode(".//*/PracovniNeschopnost/LekarPotvrdil") != null)
                {
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil ??= new DetailPripaduDto.Lekar();
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil.NazevPZS = ParseXml(xml,
                        ".//*/PracovniNeschopnost/LekarPotvrdil/NazevPZS");
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil.IcoPZS = ParseXml(xml,
                        ".//*/PracovniNeschopnost/LekarPotvrdil/IcoPZS");
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil.IczPZS = ParseXml(xml,
                        ".//*/PracovniNeschopnost/LekarPotvrdil/IczPzs");
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil.Icpe = ParseXml(xml,
                        ".//*/PracovniNeschopnost/LekarPotvrdil/Icpe");
                    DetailPripaduEpn.PracovniNeschopnost.lekarPotvrdil.JmenoLekare = ParseXml(xml,
                        ".//*/PracovniNeschopnost/LekarPotvrdil/JmenoLekare");
                }
            }
            catch (Exception e)
            {
                CsszException.FailException(e, 11004, "Chyba při čtení detailu podání RDPN", new StackTrace(true));
            }

            logger.Logger.ResultAndTrace();
        }

        /// <summary>
        /// Reads a change notification and applies only the sections it contains: residence,
        /// diagnosis, takeover into care, excursions and hospitalization. Each section is guarded
        /// by the presence of its element, so absent sections leave the model untouched. Ossz.kod
        /// and SpravcePojisteni are the exceptions: they are always overwritten and become null
        /// when absent.
        /// </summary>
        protected internal void LoadHOL(XmlDocument xml)
        {
            logger.Logger.MethodAndTrace(
                    new logger.LoggerParams("xml", xml.OuterXml?.ToString())
                );

            try
            {
                var epnData = DetailPripaduEpn;
                //Ossz
                epnData.Ossz.kod = ParseXml(xml, ".//*/KodSSZ");
                // Správce pojištění
                epnData.SpravcePojisteni = ParseXml(xml, ".//*/SpravcePojisteni");
                //Pojistenec
                if (xml.SelectSingleNode(".//*/Pojistenec") != null)
                {
                    // Personal fields fall back to current values; the Pojistenec guard means a
                    // notification without that element touches neither them nor the phone.
                    epnData.Pojistenec.jmeno = ParseXml(xml, ".//*/Pojistenec/Jmeno", epnData.Pojistenec.jmeno);
                    epnData.Pojistenec.prijmeni = ParseXml(xml, ".//*/Pojistenec/Prijmeni", epnData.Pojistenec.prijmeni);
                    epnData.Pojistenec.rodneCislo = ParseXml(xml, ".//*/Pojistenec/RodneCislo", epnData.Pojistenec.rodneCislo);
                    epnData.Pojistenec.datumNarozeni = ParseXml(xml, ".//*/Pojistenec/DatumNarozeni", epnData.Pojistenec.datumNarozeni);
                    if (xml.SelectSingleNode(".//*/Pojistenec/Kontakt/Telefon") != null)
                    {
                        epnData.Kontakt ??= new DetailPripaduDto.Kontakt();
                        epnData.Kontakt.Telefon = ParseXml(xml, ".//*/Pojistenec/Kontakt/Telefon", epnData.Kontakt.Telefon);
                    }
                }

                //Lékař
                if (xml.SelectSingleNode(".//*/LekarVystavil") != null)
                {
                    // The doctor named in the notification is stored as lekarAktualni. For Icpe
                    // and JmenoLekare the fallback is lekarVystavil's value, not lekarAktualni's
                    // own, so a missing element copies the issuing doctor's data into the current
                    // doctor.
                    epnData.PracovniNeschopnost.lekarAktualni ??= new DetailPripaduDto.Lekar();
                    epnData.PracovniNeschopnost.lekarAktualni.NazevPZS = ParseXml(xml, ".//*/LekarVystavil/NazevPZS");
                    epnData.PracovniNeschopnost.lekarAktualni.IcoPZS = ParseXml(xml, ".//*/LekarVystavil/IcoPZS");
                    epnData.PracovniNeschopnost.lekarAktualni.IczPZS = ParseXml(xml, ".//*/LekarVystavil/IczPzs");
                    epnData.PracovniNeschopnost.lekarAktualni.Icpe = ParseXml(xml, ".//*/LekarVystavil/Icpe", epnData.PracovniNeschopnost.lekarVystavil.Icpe);
                    epnData.PracovniNeschopnost.lekarAktualni.JmenoLekare = ParseXml(xml, ".//*/LekarVystavil/JmenoLekare", epnData.PracovniNeschopnost.lekarVystavil.JmenoLekare);
                }

                //Změna místa pobytu
                bool ZmenaMistaPobytuJePlatna;

                // The residence change is applied only while it is valid. PlatnostOd and
                // PlatnostDo are parsed in year-month-day form, a missing bound is passed as null,
                // and Tool.DateBetween checks the current local time against them.
                if (xml.SelectSingleNode(".//*/ZmenaMistaPobytu") != null)
                {
                    try
                    {
                        string platnostOdText = ParseXml(xml, ".//*/ZmenaMistaPobytu/PlatnostOd");
                        DateTime? platnostOd = platnostOdText == null ? (DateTime?)null : Tool.ToDateTime(platnostOdText, "yyyy-MM-dd");
                        string platnostDoText = ParseXml(xml, ".//*/ZmenaMistaPobytu/PlatnostDo");
                        DateTime? platnostDo = platnostDoText == null ? (DateTime?)null : Tool.ToDateTime(platnostDoText, "yyyy-MM-dd");

                        ZmenaMistaPobytuJePlatna = Tool.DateBetween(DateTime.Now, platnostOd, platnostDo);
                    }
                    catch (Exception e)
                    {
                        //Selhání parsování - použít změnu místa pobytu
                        ZmenaMistaPobytuJePlatna = true;
                        // A failure in parsing or in the check is logged with the second argument
                        // false, and the change then counts as valid, so malformed dates do not
                        // hold back the address update.
                        logger.Logger.Exception(e, false);
                    }

                    // Most address parts keep their current value when missing, but Dodatek uses
                    // the plain overload and becomes null when the change omits it; the validity
                    // bounds are copied into the address as text.
                    if (ZmenaMistaPobytuJePlatna)
                    {
                        epnData.AdresaMistaPobytu.Ulice = ParseXml(xml, ".//*/ZmenaMistaPobytu/Ulice", epnData.AdresaMistaPobytu.Ulice);
                        epnData.AdresaMistaPobytu.CisloPopisne = ParseXml(xml, ".//*/ZmenaMistaPobytu/CisloPopisne", epnData.AdresaMistaPobytu.CisloPopisne);
                        epnData.AdresaMistaPobytu.CisloOrientacni = ParseXml(xml, ".//*/ZmenaMistaPobytu/CisloOrientacni", epnData.AdresaMistaPobytu.CisloOrientacni);
                        epnData.AdresaMistaPobytu.NazevObce = ParseXml(xml, ".//*/ZmenaMistaPobytu/NazevObce", epnData.AdresaMistaPobytu.NazevObce);
                        epnData.AdresaMistaPobytu.Psc = ParseXml(xml, ".//*/ZmenaMistaPobytu/PostovniSmerovaciCislo", epnData.AdresaMistaPobytu.Psc);
                        epnData.AdresaMistaPobytu.Stat = ParseXml(xml, ".//*/ZmenaMistaPobytu/KodStatu", epnData.AdresaMistaPobytu.Stat);
                        epnData.AdresaMistaPobytu.Dodatek = ParseXml(xml, ".//*/ZmenaMistaPobytu/Dodatek");
                        epnData.AdresaMistaPobytu.PlatnostOd = ParseXml(xml, ".//*/ZmenaMistaPobytu/PlatnostOd", epnData.AdresaMistaPobytu.PlatnostOd);
                        epnData.AdresaMistaPobytu.PlatnostDo = ParseXml(xml, ".//*/ZmenaMistaPobytu/PlatnostDo", epnData.AdresaMistaPobytu.PlatnostDo);
                    }
                }

                //Změna diagnozy
                if (xml.SelectSingleNode(".//*/ZmenaDiagnozy") != null)
                {
                    // A diagnosis change replaces kodDiagnozy; a ZmenaDiagnozy element without
                    // KodDiagnozy sets it to null.
                    epnData.PracovniNeschopnost.kodDiagnozy = ParseXml(xml, ".//*/ZmenaDiagnozy/KodDiagnozy");
                }

                //Změna dispenzarizace
                if (xml.SelectSingleNode(".//*/PrevzetiDoPece") != null &&
                    EqualsIgnoreCase(ParseXml(xml, ".//*/PrevzetiDoPece/PrevzetiDoPece"), "A"))
                {
                    // Runs only when the nested PrevzetiDoPece flag is "A" in either case ("a"
                    // counts as well; a missing flag is null and fails). The client header is then
                    // replaced from the absolute header path of the submission response, and
                    // missing parts become null.
                    OdpovedHlavicka.KlientInfo.Icpe = ParseXml(xml,
                        "Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo/KlientId");
                    OdpovedHlavicka.KlientInfo.OrganizaceInfo.nazevPZS =
                        ParseXml(xml,
                            "Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo/OrganizaceInfo/NazevOrganizace");
                    OdpovedHlavicka.KlientInfo.OrganizaceInfo.iczPZS = ParseXml(xml,
                        "Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo/OrganizaceInfo/ICZ");
                    OdpovedHlavicka.KlientInfo.OrganizaceInfo.icoPZS = ParseXml(xml,
                        "Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo/OrganizaceInfo/ICO");
                    OdpovedHlavicka.KlientInfo.JmenoUzivatele = ParseXml(xml,
                        "Result/Output/RawData/IkreDpnVratDetailPodaniOdpoved/OdpovedHlavicka/KlientInfo/JmenoUzivatele");
                }

                //Změna vycházek
                if (xml.SelectSingleNode(".//*/ZmenaVychazek") != null)
                {
                    //Zrušení
                    if (EqualsIgnoreCase(ParseXml(xml, ".//*/ZmenaVychazek/ZruseniVychazek"), "A"))
                    {
                        // ZruseniVychazek equal to "A" drops the excursions entirely; no other
                        // excursion element is read in that case.
                        epnData.PracovniNeschopnost.vychazky = null;
                    }
                    else
                    {
                        // Otherwise the excursions object is created, or an existing one goes
                        // through its Clear method before new values are written.
                        if (epnData.PracovniNeschopnost.vychazky == null)
                        {
                            epnData.PracovniNeschopnost.vychazky = new DetailPripaduDto.Vychazky();

                        }
                        else
                        {
                            epnData.PracovniNeschopnost.vychazky.Clear();
                        }

                        //Změna vycházek
                        bool zmenaVychazekJePlatna;

                        try
                        {
                            // Validity is checked the same way as for the residence change: dates
                            // in year-month-day form, null for a missing bound, and any failure
                            // logged and counted as valid.
                            string datumVychazekOdText = ParseXml(xml, ".//*/ZmenaVychazek/DatumVychazkyOd");
                            DateTime? datumVychazekOd = datumVychazekOdText == null ? (DateTime?)null : Tool.ToDateTime(datumVychazekOdText, "yyyy-MM-dd");
                            string datumVychazekDoText = ParseXml(xml, ".//*/ZmenaVychazek/DatumVychazkyDo");
                            DateTime? datumVychazekDo = datumVychazekDoText == null ? (DateTime?)null : Tool.ToDateTime(datumVychazekDoText, "yyyy-MM-dd");

                            zmenaVychazekJePlatna = Tool.DateBetween(DateTime.Now, datumVychazekOd, datumVychazekDo);
                        }
                        catch (Exception e)
                        {
                            logger.Logger.Exception(e, false);
                            zmenaVychazekJePlatna = true;
                        }

                        // The individual-excursions flag is written before the validity check, so
                        // it is set even when the change falls outside its date range; then the
                        // object holds this flag besides what remains after Clear.
                        epnData.PracovniNeschopnost.vychazky.individualniVychazky = EqualsIgnoreCase(ParseXml(xml, ".//*/ZmenaVychazek/IndividualniVychazky"), "A");

                        // Dates and intervals are written only for a valid change, and intervals
                        // only when PovoleniVychazek is "A" in either case.
                        if (zmenaVychazekJePlatna)
                        {
                            epnData.PracovniNeschopnost.vychazky.datumVychazekOd = ParseXml(xml, ".//*/ZmenaVychazek/DatumVychazkyOd");
                            epnData.PracovniNeschopnost.vychazky.datumVychazekDo = ParseXml(xml, ".//*/ZmenaVychazek/DatumVychazkyDo");

                            // Povoleni vychazek (PovoleniVychazek)
                            if (EqualsIgnoreCase(ParseXml(xml, ".//*/ZmenaVychazek/PovoleniVychazek"), "A"))
                            {
                                // Povoleni vychazek (CasVychazekOd) a (CasVychazekDo)
                                foreach (XmlNode node in xml.SelectNodes(".//*/ZmenaVychazek/IntervalVychazek"))
                                {
                                    // Same interval mapping as in LoadVychazky: a missing CasOd or
                                    // CasDo becomes "".
                                    var item = new DetailPripaduDto.IntervalVychazek() { Od = "", Do = "" };

                                    if (node.SelectSingleNode("CasOd") != null)
                                    {
                                        item.Od = node.SelectSingleNode("CasOd").InnerText;
                                    }

                                    if (node.SelectSingleNode("CasDo") != null)
                                    {
                                        item.Do = node.SelectSingleNode("CasDo").InnerText;
                                    }

                                    (epnData.PracovniNeschopnost.vychazky.intervalVychazek ??= new List<DetailPripaduDto.IntervalVychazek>()).Add(item);
                                }
                            }
                        }
                    }


                }

                //Hospitalizace
                if (xml.SelectSingleNode(".//*/ZmenaHospitalizace") != null)
                {
                    // Hospitalization bounds are overwritten as text; a bound missing inside
                    // ZmenaHospitalizace becomes null.
                    epnData.HospitalizaceOd = ParseXml(xml, ".//*/ZmenaHospitalizace/HospitalizaceOd");
                    epnData.HospitalizaceDo = ParseXml(xml, ".//*/ZmenaHospitalizace/HospitalizaceDo");
                }
            }
            catch (Exception e)
            {
                CsszException.FailException(e, 11004, "Chyba při čtení detailu podání RDPN", new StackTrace(true));
            }

            logger.Logger.ResultAndTrace();
        }

        /// <summary>
        /// Builds the result XML from the loaded model, parent's Result, Canceled and
        /// ResultMessage, and the offline flag on ComStarter.Core. A temporary DetailPripadu tree
        /// is built first to get the header and case elements, then a Result document is chosen by
        /// the error code. A failure while building yields a fallback error document and sets
        /// parent.Result to 11001.
        /// </summary>
        public string ToXml(RestorePripadu parent)
        {

            logger.Logger.Method();

            string output;
            XDocument output_xml;
            output_xml = null;

            try
            {
                // The ?. calls leave out a part whose model object is null, because XElement
                // ignores null content.
                output_xml = new XDocument(
                    new XElement("DetailPripadu",
                        OdpovedHlavicka?.ToXElement("OdpovedHlavicka"),
                        DetailPripaduEpn?.ToXElement("DetailPripaduDpn")
                    )
                    );

                //Přidat žádosti o informace do VÝSLEDKU
                if (Zadosti?.Count > 0)
                {
                    // Requests are added under the temporary root as one Zadosti element, one
                    // Zadost child per entry.
                    output_xml.Root.Add(new XElement("Zadosti"));
                    foreach (var zadost in Zadosti)
                    {
                        output_xml.Root.Element("Zadosti").Add(zadost.ToXElement("Zadost"));
                    }
                }

                //Zpracovat a zastrčit pracovní neschopnost
                XElement hlavickaNode = null;
                XElement detailPripaduEpnNode = null;

                // Descendants includes the root, so this finds the temporary DetailPripadu
                // element, whose header and case children are picked out for reuse below.
                var detailPripaduEpn = output_xml.Descendants("DetailPripadu").First();
                if (detailPripaduEpn != null)
                {
                    hlavickaNode = detailPripaduEpn.Element("OdpovedHlavicka");
                    detailPripaduEpnNode = detailPripaduEpn.Element("DetailPripaduDpn");
                }

                // These four CsszErrors codes give an error document whose text carries
                // parent.ResultMessage; in offline mode the CSSZ part is null and so left out.
                if (parent.Result == (int)CsszErrors.AppErrorNenalezenZadnyZaznam || parent.Result == (int)CsszErrors.CsszNeplatneIcpe || parent.Result == (int)CsszErrors.AppCsszError || parent.Result == (int)CsszErrors.AppErrorSpecifikaceVPopisu)
                {
                    output_xml = new XDocument(
                        new XElement("Result",
                            new XElement("VALVIVEX",
                                new XElement("IdProtokolu", 0),
                                new XElement("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0"),
                                new XElement("Status", "CHYBA"),
                                new XElement("ErrorCode", parent.Result)
                            ),
                            ComStarter.Core.CsszOffline
                                ? null
                                : new XElement("CSSZ",
                                    new XElement("HttpStatusCode", "CHYBA"),
                                    new XElement("Result",
                                        new XElement("Status", "CHYBA")
                                    ),
                                    new XElement("AplikacniStatus",
                                        new XElement("Status", "CHYBA"),
                                        new XElement("VysledekDetail",
                                            new XElement("SubKod", "APLIKACNI_CHYBA"),
                                            new XElement("Popis", $"Nepodařilo se načíst seznam podání z ČSSZ (Důvod: {parent.ResultMessage}).")
                                        )
                                    )
                                )
                        )
                    );
                }
                else if (parent.Result == 10014)
                {
                    // Code 10014 gets its own error document with the CHYBA_OVERENI_CERTIFIKATU
                    // subcode and a fixed message about the ICPE in the header not matching the
                    // data.
                    output_xml = new XDocument(
                        new XElement("Result",
                            new XElement("VALVIVEX",
                                new XElement("IdProtokolu", 0),
                                new XElement("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0"),
                                new XElement("Status", "CHYBA"),
                                new XElement("ErrorCode", parent.Result)
                            ),
                            ComStarter.Core.CsszOffline
                                ? null
                                : new XElement("CSSZ",
                                    new XElement("HttpStatusCode", "CHYBA"),
                                    new XElement("Result",
                                        new XElement("Status", "CHYBA")
                                    ),
                                    new XElement("AplikacniStatus",
                                        new XElement("Status", "CHYBA"),
                                        new XElement("VysledekDetail",
                                            new XElement("SubKod", "CHYBA_OVERENI_CERTIFIKATU"),
                                            new XElement("Popis",
                                                "IČPE uvedené v hlavičce dotazu neodpovídá údaji v datové větě.")
                                        )
                                    )
                                )
                        )
                    );
                }
                else
                {
                    // Status precedence: a non-zero result gives Failed even when offline or
                    // canceled; with result 0, offline or canceled gives Canceled; otherwise
                    // Success.
                    string httpStatusCode = "Success";
                    if (parent.Result != 0)
                    {
                        httpStatusCode = "Failed";
                    }
                    else if (ComStarter.Core.CsszOffline)
                    {
                        httpStatusCode = "Canceled";
                    }
                    else if (parent.Canceled)
                    {
                        httpStatusCode = "Canceled";
                    }


                    // Worked case: a non-zero code that is neither 10014 nor one of the four
                    // above, online and not canceled, gives VALVIVEX Status OK, since that element
                    // reflects only offline and cancel. It also gives HttpStatusCode Failed, CHYBA
                    // for both CSSZ statuses, and an Output part when the case element exists. The
                    // reused elements still belong to the temporary tree, so LINQ to XML copies
                    // them.
                    output_xml = new XDocument(
                        new XElement("Result",
                            new XElement("VALVIVEX",
                                new XElement("IdProtokolu", 0),
                                new XElement("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0"),
                                ComStarter.Core.CsszOffline || parent.Canceled
                                    ? new XElement("Status", "Cancel")
                                    : new XElement("Status", "OK"),
                                new XElement("ErrorCode", parent.Result)
                            ),
                            ComStarter.Core.CsszOffline
                                ? null
                                : new XElement("CSSZ",
                                    new XElement("HttpStatusCode", httpStatusCode),
                                    new XElement("Result",
                                        new XElement("Status", parent.Result == 0
                                            ? (parent.Canceled ? "Canceled" : "OK")
                                            : "CHYBA")
                                    ),
                                    new XElement("AplikacniStatus",
                                        new XElement("Status", parent.Result == 0 ? "OK" : "CHYBA")
                                    )
                                ),
                            (detailPripaduEpnNode != null && ComStarter.Core.CsszOffline == false && parent.Canceled == false
                                ? new XElement("Output",
                                    new XElement("RawData",
                                        hlavickaNode,
                                        detailPripaduEpnNode
                                    )
                                )
                                : null)
                        )
                    );
                }
            }
            catch (Exception e)
            {
                // On failure the exception is logged, parent.Result is set to 11001, and the
                // fallback document records the message and a stack trace; here the CSSZ part is
                // included even in offline mode.
                logger.Logger.Exception(e, false);
                parent.Result = 11001;
                output_xml = new XDocument(
                    new XElement("Result",
                        new XElement("VALVIVEX",
                            new XElement("IdProtokolu", 0),
                            new XElement("OfflineMod", ComStarter.Core.CsszOffline ? "1" : "0"),
                            ComStarter.Core.CsszOffline || parent.Canceled
                                ? new XElement("Status", "Cancel")
                                : new XElement("Status", "CHYBA"),
                            new XElement("ErrorCode", parent.Result)
                        ),
                        new XElement("CSSZ",
                            new XElement("HttpStatusCode", "Failed"),
                            new XElement("Result", new XElement("Status", "CHYBA")),
                            new XElement("AplikacniStatus", new XElement("Status", "CHYBA")),
                            new XElement("Exception",
                                new XElement("errorCode", "AppErrorXmlBuilder"),
                                new XElement("errorMessage", e.Message),
                                new XElement("exception", "Chyba při sestavení XML"),
                                new XElement("stackTrace", new StackTrace(true).ToString())
                            )
                        )
                    )
                );
            }
            finally
            {
                // The string is taken from whichever document was assigned last, then the root's
                // content is removed; the returned string is already built and does not change.
                output = output_xml.ToString();
                output_xml.Root.RemoveAll();
            }

            // The full output is logged as the return value.
            logger.Logger.Result(new logger.LoggerParams("return", output));

            return output;
        }

        /// <summary>
        /// Ordinal comparison ignoring case: null against "A" is false, and two nulls are equal.
        /// </summary>
        private bool EqualsIgnoreCase(string A, string B)
        {
            return string.Equals(A, B, StringComparison.OrdinalIgnoreCase);
        }
    }
}
