/*
 * Builds a case detail (DetailPripaduLoader) by downloading filings and loading them in a fixed
 * order. The static starters create an instance from RestoreSetting and run CsszAssembly or
 * BisAssembly against a wait form. They turn an OperationCanceledException into a canceled result.
 * The CSSZ path first asks for the whole case detail and falls back to downloading each filing.
 * The per-filing path and the BIS path collect documents in a SeznamPodani keyed by receipt time,
 * then replay them sorted by a type prefix and date. Most failures are reported through Result and
 * ResultMessage instead of exceptions, and all progress updates go through frm.SaveCall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Tools;
using valvivex.eNeschopenka.Tools.Xml;
using valvivex.eNeschopenka.UI.Forms;
using Newtonsoft.Json.Linq;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Restore pripadu - predevsim cinnost na pozadi
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RestorePripadu : IDisposable
    {

        #region Control properties

        /// <summary>
        /// Passed to PodaniPripaduServices and to the DPN calls. Its token is polled between
        /// filings, and ZpracujZPripadu turns a cancel request into an OperationCanceledException
        /// that the static starters catch. Dispose does not dispose it.
        /// </summary>
        CancellationTokenSource tokenSource;

        /// <summary>
        /// Assigned at the start of CsszAssembly (outside offline mode) and BisAssembly.
        /// AktualizujInfo, AktualizujPrubeh and NastavPrubeh dereference it, so they must not run
        /// before one of those assignments.
        /// </summary>
        WaitMultiForm frm { get; set; }

        IAsyncResult asyncResult { get; set; }

        object callback { get; set; }

        /// <summary>
        /// Navratovy kod sestaveni pripadu
        /// </summary>
        public int Result { get; set; }

        /// <summary>
        /// Informace o tom jestli bylo stornovane nebo uspesne dokonceno
        /// </summary>
        public bool Canceled { get; private set; }

        /// <summary>
        /// Udaj o tom ci ma pouzit pri parsovani xml stazene metody vratDetailPodani nebo vratDetailPripadu
        /// Defaultni hodnota je true
        /// </summary>
        private bool useDetailPripadu { get; set; } = true;

        /// <summary>
        /// Pro prenesen xml usera
        /// </summary>
        string userXml { get; set; } = "";

        /// <summary>
        /// Pro prenesen icpe
        /// </summary>
        private string myIcpe { get; set; } = "";

        /// <summary>
        /// Text informace o prubehu zpracovani
        /// </summary>
        private readonly string info = "Zpracovávám {0} z {1} podání";

        /// <summary>
        /// Detail pripadu
        /// </summary>
        public DetailPripaduLoader DetailPripadu { get; private set; } = new DetailPripaduLoader();

        /// <summary>
        /// Text, ktery vznikne pri pokusu o sestaveni pripadu
        /// </summary>
        public string ResultMessage { get; set; } = "";
        #endregion

        /// <summary>
        /// The decision number is written straight into DetailPripadu.DetailPripaduEpn, and every
        /// request built later reads it from there. The user XML is normalised through UserXml and
        /// kept only as its serialized string.
        /// </summary>
        public RestorePripadu(RestoreSetting input, CancellationTokenSource token)
        {
            Logger.MethodAndTrace(new LoggerParams("userXml", input.XmlUser), new LoggerParams("cisloRozhodnuti", input.CisloRozhodnuti), new LoggerParams("icpe", input.Icpe), new LoggerParams("useDetailPripadu", input.UseDetailPripadu.ToString()));
            this.DetailPripadu.DetailPripaduEpn.CisloRozhodnuti = input.CisloRozhodnuti;
            // The wait form of UserXml is switched off before XmlUser is read, and the wrapper is
            // disposed immediately, so only the OuterXml string outlives this block.
            using (UserXml UserXml = new UserXml(input.XmlUser))
            {
                UserXml.ShowWaitForm = false;
                this.userXml = UserXml.XmlUser.OuterXml;
            }

            this.myIcpe = input.Icpe;
            this.useDetailPripadu = input.UseDetailPripadu;
            this.tokenSource = token;
        }

        #region Metody vyvolavane pri samotnem notifikacnim callbacku
        /// <summary>
        /// Sestaveni pripadu z dat CSSZ - v offline rezimu se nic nestahuje
        /// </summary>
        public void CsszAssembly(WaitMultiForm waitForm)
        {
            Logger.Method();
            // In offline mode the method pauses briefly and returns without setting frm or loading
            // anything. Result therefore stays at its default 0 and DetailPripadu stays empty.
            if (ComStarter.Core.CsszOffline)
            {
                System.Threading.Thread.Sleep(250);
                return;
            }
            frm = waitForm;
            // UseDetailPripadu from the settings picks the path. True tries the whole case detail
            // first (ZpracujZPripadu), which may itself fall back to the per-filing download.
            if (!this.useDetailPripadu)
            {
                ZpracujZPodani();
            }
            else
            {
                ZpracujZPripadu();
            }
            Logger.Result();
            return;
        }

        /// <summary>
        /// Lists the filings of the decision through WsServices, downloads each one, stores it in a
        /// SeznamPodani, and then loads them into DetailPripadu in type-then-date order. Only
        /// OperationCanceledException is caught, by RestorePripaduFromBIS; any other exception
        /// reaches that starter's caller.
        /// </summary>
        public void BisAssembly(WaitMultiForm waitMultiForm)
        {
            Logger.Method();
            frm = waitMultiForm;
            this.frm.SaveCall(new MethodInvoker(() => AktualizujInfo("Stahuji seznam podaní případu")));
            // The request body is a JSON object with one property, cislodpn, holding the decision
            // number.
            JObject request = new JObject(new JProperty("cislodpn", this.DetailPripadu.DetailPripaduEpn.CisloRozhodnuti));
            using (WsServices WsServices = new WsServices())
            {
                // The JSON list is converted to an XML document with a "root" element, so every
                // entry can be read as a "protokol" child with XPath.
                var xmlSeznam = JsonTool.JsonToXml(WsServices.DejSeznamAsJObject(ComStarter.Core.GetUrl(), request.ToString()), "root");
                var pocetZaznamu = xmlSeznam.DocumentElement.SelectNodes("protokol").Count;
                this.frm.SaveCall(new MethodInvoker(() => this.NastavPrubeh(pocetZaznamu)));
                // The cancel and offline buttons are shown only when the list has at least one
                // entry.
                this.frm.SaveCall(new MethodInvoker(() => { this.frm.btnCancel.Visible = pocetZaznamu > 0; this.frm.btnOffline.Visible = pocetZaznamu > 0; }));
                using (SeznamPodani podani = new SeznamPodani())
                {
                    XmlDocument xml = new XmlDocument();
                    int intValue;
                    int i = 0;
                    foreach (System.Xml.XmlElement item in xmlSeznam.DocumentElement.SelectNodes("protokol"))
                    {
                        // Cancelling ends the download loop, but the filings collected so far are
                        // still sorted and loaded below.
                        if (this.tokenSource.Token.IsCancellationRequested)
                            break;

                        this.frm.SaveCall(new MethodInvoker(() => this.AktualizujInfo(string.Format(this.info, (i + 1).ToString(), pocetZaznamu.ToString()))));
                        this.frm.SaveCall(new MethodInvoker(() => this.AktualizujPrubeh()));

                        // When idprotokol is not an integer, TryParse sets intValue to 0 and that
                        // value is still requested.
                        int.TryParse(item.SelectSingleNode("idprotokol").InnerText, out intValue);
                        var typPodani = item.SelectSingleNode("typpodani").InnerText;
                        var datumPrijetiNaCsszString = item.SelectSingleNode("datumpodani").InnerText;

                        //formatovani datumu -- pokud neni ve spravne formatu (->2019-07-14 17:08:07,606<- format) -> aktualni datum
                        DateTime datumPrijetiPodaniNaCssz;
                        // An empty or unparseable receipt date is replaced by the current time.
                        // That value also becomes the dictionary key, so two such filings
                        // processed within the same clock tick could collide.
                        if (!string.IsNullOrEmpty(datumPrijetiNaCsszString))
                        {
                            if (!DateTime.TryParse(datumPrijetiNaCsszString, out datumPrijetiPodaniNaCssz))
                                datumPrijetiPodaniNaCssz = DateTime.Now;
                        }
                        else
                            datumPrijetiPodaniNaCssz = DateTime.Now;

                        // The xmlais property of the JSON response is Base64-decoded, and
                        // namespaces are stripped from the result before it is stored.
                        var podaniJson = WsServices.DejPodani(intValue, true, false);
                        var xmlAis = string.Empty;
                        JsonTool.SelectValue(podaniJson, "xmlais", out xmlAis);
                        xmlAis = Base64.Decode(xmlAis);
                        xml = XmlTool.RemoveAllNamespaces(xmlAis);
                        // The type gets a digit prefix that fixes the load order: RDPN1→"0RDPN1",
                        // HOL→"1HOL", PTDPN→"2PTDPN", RDPN3→"3RDPN3". Any other type is not
                        // stored.
                        switch (typPodani)
                        {
                            case "RDPN1":
                                podani.Add(datumPrijetiPodaniNaCssz, "0" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "RDPN3":
                                podani.Add(datumPrijetiPodaniNaCssz, "3" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "HOL":
                                podani.Add(datumPrijetiPodaniNaCssz, "1" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "PTDPN":
                                podani.Add(datumPrijetiPodaniNaCssz, "2" + typPodani, (XmlDocument)xml.Clone());
                                break;
                        }
                        i++;
                    }
                    this.frm.SaveCall(new MethodInvoker(() => AktualizujInfo("Sestavuji detail případu...")));

                    DetailPripadu.OdpovedHlavicka.TypDetailu = DetailPripaduDto.TypDetailu.Podani;

                    // Sorting by the prefixed type puts all RDPN1 filings first, then HOL, PTDPN
                    // and finally RDPN3. Within one type, filings go by receipt time. For example,
                    // an RDPN3 received before a HOL is still loaded after it.
                    foreach (var entry in podani.OrderBy(entry => entry.Value.TypPodani).ThenBy(entry => entry.Key))
                    {
                        CsszPodani zaznam = entry.Value;
                        // The first character of the stored type selects the loader. It is the
                        // same digit that was prepended when the filing was added.
                        switch (zaznam.TypPodani.Substring(0, 1))
                        {
                            case "0":
                                DetailPripadu.LoadRdpn1(zaznam.XmlPodani);
                                break;
                            case "3":
                                DetailPripadu.LoadRdpn3(zaznam.XmlPodani);
                                break;
                            case "1":
                                DetailPripadu.LoadHOL(zaznam.XmlPodani);
                                break;
                            case "2":
                                DetailPripadu.LoadPTDPN(zaznam.XmlPodani);
                                break;
                        }
                    };
                }
            }

            Logger.Result();
        }

        /// <summary>
        /// Metoda pro zpracovani dat v prostredi, kdy je pouzita metoda vratDetailPodani
        /// </summary>
        public bool ZpracujZPodani()
        {
            // Returns true once the list has been processed, even when no filing could be loaded.
            // It returns false when the download fails, when the response carries an application
            // error, or when CSSZ reports that nothing was found.
            Logger.Method();
            var result = false;
            CancellationTokenChain.Canceled(tokenSource.Token, () => result);
            var podaniService = new PodaniPripaduServices(this.myIcpe, this.DetailPripadu.DetailPripaduEpn.CisloRozhodnuti, this.tokenSource);
            try
            {
            // A failed download is reported as "no record found", with the service's own message
            // copied into ResultMessage.
            if (!podaniService.Download(this.userXml, false))
            {
                Result = (int)CsszErrors.AppErrorNenalezenZadnyZaznam;
                ResultMessage = podaniService.ResultMessage;
                Logger.Result(new LoggerParams("return", Result.ToString()), new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorNenalezenZadnyZaznam.ToString()));
                return result;
            }

            // IsReturnApplicationError has already set Result and ResultMessage when it returns
            // true.
            if (IsReturnApplicationError(podaniService.PodaniPripaduXml))
                return result;
            Logger.Info(new LoggerParams("xmlSeznam", podaniService.PodaniPripaduXml?.OuterXml?.ToString()));
            //Vyhodnoceni prazdneho vysledku
            if (podaniService.PodaniPripaduXml.SelectSingleNode("Result/Output/RawData/IkreDpnVratPodaniOdpoved/AplikacniStatus/VysledekDetail/VarovaniSubKod") != null)
                if ("NENALEZEN_ZADNY_ZAZNAM" == podaniService.PodaniPripaduXml.SelectSingleNode("Result/Output/RawData/IkreDpnVratPodaniOdpoved/AplikacniStatus/VysledekDetail/VarovaniSubKod").InnerText.ToUpper())
                {
                    // This warning subcode sets Result but leaves ResultMessage unchanged.
                    Result = (int)CsszErrors.AppErrorNenalezenZadnyZaznam;
                    Logger.Result(new LoggerParams("return", Result.ToString()), new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorNenalezenZadnyZaznam.ToString()));
                    return result;
                }

            //Citac stahnutych prvku
            int.TryParse(podaniService.PodaniPripaduXml.SelectSingleNode("Result/Output/RawData/IkreDpnVratPodaniOdpoved/OdpovedData/CelkovyPocetZaznamu")?.InnerText, out int Cnt);

            string typPodani = "";
            string stavPodani = "";
            // This one document is reused for every filing. LoadXml replaces its content each
            // time, which is why each stored entry is a clone.
            XmlDocument xml = new XmlDocument();

            //Nastaveni prubehove listy a progress baru
            this.frm.SaveCall(new MethodInvoker(() => NastavPrubeh(Cnt)));
            // The cancel and offline buttons are shown only when at least one filing is expected.
            this.frm.SaveCall(new MethodInvoker(() => { this.frm.btnCancel.Visible = Cnt > 0; this.frm.btnOffline.Visible = Cnt > 0; }));

            //Zpracovani prichozich XML
            using (SeznamPodani podani = new SeznamPodani())
            {

                // Cnt comes from CelkovyPocetZaznamu. If that element is missing or not a number,
                // Cnt is 0, the loop is skipped, and the method still returns true with nothing
                // loaded.
                for (int i = 0; i < Cnt; i++)
                {
                    // Any exception for a single filing is logged with its index and the loop
                    // moves on. This includes the ArgumentException from SeznamPodani.Add when two
                    // filings share a receipt time.
                    try
                    {
                        // Two stop signals are checked here: the shared cancellation token, and
                        // the Canceled flag that only Cancel sets.
                        if (this.tokenSource.Token.IsCancellationRequested)
                            break;

                        //Info o zpracovavacim prvku
                        frm.SaveCall(new MethodInvoker(() => AktualizujInfo(string.Format(info, (i + 1).ToString(), Cnt.ToString()))));
                        frm.SaveCall(new MethodInvoker(() => AktualizujPrubeh()));


                        if (Canceled)
                        {
                            Logger.Warning("Zpracovani preruseno uzivatelem");
                            break;
                        }

                        string idPodani = "";

                        //ziskani idPodani
                        var xe = XmlTool.SelectSingleNode(podaniService.PodaniPripaduXml, $"Result/Output/RawData/IkreDpnVratPodaniOdpoved/OdpovedData/PodaniDpn[{(i + 1)}]/IdPodani");
                        // XPath positions are 1-based, so loop index 0 reads PodaniDpn[1].
                        idPodani = xe != null ? xe.InnerText : "";

                        //Pokud se nepodarilo stahnout nejake podani pripadu, upozorni na to a vyskoc
                        if (idPodani.Equals(string.Empty))
                        {
                            // A filing without an id triggers a modal notice and is skipped. The
                            // remaining filings are still processed.
                            Logger.Info("Nepodařilo se stáhnout některé z podání případu DPN.");
                            InformationMessageBox.ShowModal(frm, "Nepodařilo se stáhnout některé z podání případu DPN.", "Upozornění", "RestoreCall");
                            continue;
                        }

                        //ziskani typPodani
                        xe = XmlTool.SelectSingleNode(podaniService.PodaniPripaduXml, $"Result/Output/RawData/IkreDpnVratPodaniOdpoved/OdpovedData/PodaniDpn[{(i + 1)}]/TypPodani");
                        if (xe != null)
                            typPodani = xe.InnerText;
                        xe = null;

                        //ziskani stavPodani
                        XmlNode xmlNode = XmlTool.SelectSingleNode(podaniService.PodaniPripaduXml, $"Result/Output/RawData/IkreDpnVratPodaniOdpoved/OdpovedData/PodaniDpn[{(i + 1)}]/StavPodani");
                        if (xmlNode != null)
                            stavPodani = xmlNode.InnerText;
                        xmlNode = null;

                        //Ziskani datumu prijeti podani na cssz
                        xe = null;
                        DateTime datumPrijetiPodaniNaCssz;
                        // Any failure while reading the date falls back to the current time, the
                        // same rule as the TryParse fallback inside.
                        try
                        {
                            xe = XmlTool.SelectSingleNode(podaniService.PodaniPripaduXml, $"Result/Output/RawData/IkreDpnVratPodaniOdpoved/OdpovedData/PodaniDpn[{(i + 1)}]/DatumPrijeti");
                            if (xe != null)
                            {
                                //formatovani datumu -- pokud neni ve spravne formatu (->2019-07-14 17:08:07,606<- format) -> aktualni datum
                                if (!DateTime.TryParse(xe != null ? xe.InnerText : null, out datumPrijetiPodaniNaCssz))
                                    datumPrijetiPodaniNaCssz = DateTime.Now;
                            }
                            else
                                datumPrijetiPodaniNaCssz = DateTime.Now;

                            xe = null;
                        }
                        catch
                        {
                            datumPrijetiPodaniNaCssz = DateTime.Now;
                        }

                        //Podani je ve stavu STR --> nestahuji se data
                        if (stavPodani == "STR")
                            continue;

                        #region ExecuteRequest
                        // Pro kazde podani -> zavolam metodu vratDetailPodani a ulozim jednotlive odpovedi.
                        XDocument detailPodaniRequestXml = podaniService.RequestXml;
                        // The document's descendants include its root, so this empties it
                        // completely. The new PozadavekData can then become the only root;
                        // XDocument rejects a second root element.
                        detailPodaniRequestXml.Descendants().Remove();

                        detailPodaniRequestXml.Add(new XElement("PozadavekData",
                                                   new XElement("IdPodani", idPodani),
                                                   new XElement("Icpe", myIcpe)));


                        // Result is overwritten by every detail request, so after the loop it
                        // holds the code of the last request made. A nonzero code skips only this
                        // filing, after a modal notice.
                        Result = ComStarter.Inner.DPN.VratDetailPodaniStr(detailPodaniRequestXml.ToString(), userXml, out string xmlODPs, tokenSource);
                        if (Result != 0)
                        {
                            Logger.Info("Nepodařilo se stáhnout detail podání.", new LoggerParams("podaniId", idPodani));
                            InformationMessageBox.ShowModal(frm, "Nepodařilo se stáhnout některé z podání případu DPN.", "Upozornění", "RestoreCall");
                            continue;
                        }
                        #endregion
                        xml.LoadXml(xmlODPs);
                        switch (typPodani)
                        {
                            case "RDPN1":
                                // The clone is stored because xml is reloaded for the next filing.
                                // The typed entries follow the same digit-prefix scheme as in
                                // BisAssembly.
                                podani.Add(datumPrijetiPodaniNaCssz, "0" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "RDPN3":
                                podani.Add(datumPrijetiPodaniNaCssz, "3" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "HOL":
                                podani.Add(datumPrijetiPodaniNaCssz, "1" + typPodani, (XmlDocument)xml.Clone());
                                break;
                            case "PTDPN":
                                podani.Add(datumPrijetiPodaniNaCssz, "2" + typPodani, (XmlDocument)xml.Clone());
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Exception(ex, false, new LoggerParams("podaniNo", i.ToString()));
                    }
                }

                frm.SaveCall(new MethodInvoker(() => AktualizujInfo("Sestavuji detail případu...")));

                DetailPripadu.OdpovedHlavicka.TypDetailu = DetailPripaduDto.TypDetailu.Podani;

                // The same type-then-date replay as in BisAssembly: RDPN1, HOL, PTDPN, then RDPN3.
                foreach (var entry in podani.OrderBy(entry => entry.Value.TypPodani).ThenBy(entry => entry.Key))
                {
                    CsszPodani zaznam = entry.Value;
                    switch (zaznam.TypPodani.Substring(0, 1))
                    {
                        case "0":
                            DetailPripadu.LoadRdpn1(zaznam.XmlPodani);
                            break;
                        case "3":
                            DetailPripadu.LoadRdpn3(zaznam.XmlPodani);
                            break;
                        case "1":
                            DetailPripadu.LoadHOL(zaznam.XmlPodani);
                            break;
                        case "2":
                            DetailPripadu.LoadPTDPN(zaznam.XmlPodani);
                            break;
                    }
                };
            }
            if (xml != null)
                xml.RemoveAll();

            podaniService.PodaniPripaduXml?.RemoveAll();

            xml = null;
            Logger.Result();
            return true;
            }
            finally
            {
                // Runs on every exit, including the early returns above, so the service is always
                // disposed.
                podaniService.Dispose();
            }
        }
        /// <summary>
        /// Sestaveni detailu pripadu metodou vratDetailPripadu,
        /// pokud detail pripadu ani nezpracovana podani nejsou k dispozici,
        /// pouzije se metoda vratDetailPodani
        /// </summary>
        bool ZpracujZPripadu()
        {
            // Stays false on the case-detail path, so this method returns true only when the
            // fallback to ZpracujZPodani returns true.
            bool res = false;
            frm.SaveCall(new MethodInvoker(() => AktualizujInfo("Stahuji seznam podání")));
            var podaniPripaduService = new PodaniPripaduServices(this.myIcpe, this.DetailPripadu.DetailPripaduEpn.CisloRozhodnuti, this.tokenSource);
            try
            {
            podaniPripaduService.Download(this.userXml, true);

            //detail pripadu
            frm.SaveCall(new MethodInvoker(() => AktualizujInfo("Stahuji detail případu")));

            // The request carries the decision number and ICPE in a PozadavekData element.
            XDocument detailPripaduRequestXml = new XDocument();
            detailPripaduRequestXml.Add(new XElement("PozadavekData",
                                             new XElement("CisloRozhodnuti", this.DetailPripadu.DetailPripaduEpn.CisloRozhodnuti),
                                             new XElement("Icpe", myIcpe)));


            Result = ComStarter.Inner.DPN.VratDetailPripaduStr(detailPripaduRequestXml.ToString(), this.userXml, out string xmlODPs, tokenSource);

            // Checked right after the remote call. A cancel requested during the call raises
            // OperationCanceledException, which RestorePripaduFromCssz turns into Result 10028.
            this.tokenSource.Token.ThrowIfCancellationRequested();

            // NENALEZEN_ZADNY_ZAZNAM only sets Result and lets processing continue with the
            // returned XML. SPECIFIKACE_V_POPISU and every other message end the method with
            // false.
            if (Result != 0)
            {
                epnResult epnResult = new epnResult(xmlODPs);
                ResultMessage = epnResult.HttpStatusCsszMessageDetail;
                if (epnResult.HttpStatusCsszMessageDetail == "NENALEZEN_ZADNY_ZAZNAM")
                {
                    Logger.Warning(new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorNenalezenZadnyZaznam.ToString()));
                    Result = (int)CsszErrors.AppErrorNenalezenZadnyZaznam;
                }
                else if (epnResult.HttpStatusCsszMessageDetail == "SPECIFIKACE_V_POPISU")
                {
                    Logger.Warning(new LoggerParams(CsszErrors.AppErrorSpecifikaceVPopisu.ToString(), epnResult.HttpStatusCsszMessageDetail));
                    Result = (int)CsszErrors.AppErrorSpecifikaceVPopisu;
                    return res;
                }
                else
                {
                    Logger.Warning(new LoggerParams(CsszErrors.AppCsszError.ToString(), epnResult.HttpStatusCsszMessageDetail));
                    Result = (int)CsszErrors.AppCsszError;
                    return res;
                }
            }
            // Namespaces are removed so the plain XPath paths below match.
            var xml = new Xml(XmlTool.RemoveAllNamespaces(xmlODPs));
            if (IsReturnApplicationError(xml)) return res;

            // If neither DetailPripaduDpn nor NezpracovanaPodani is present, the method falls back
            // to ZpracujZPodani and returns its result.
            if (xml.SelectSingleNode("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/DetailPripaduDpn") != null || xml.SelectSingleNode("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/NezpracovanaPodani") != null)
            {
                //Detail pripadu je dostupny                
                if (xml.SelectSingleNode("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/DetailPripaduDpn") != null)
                {
                    DetailPripadu.LoadPripad(xml);
                    // When NezpracovanaPodani is also present, TypDetailu is overwritten just
                    // below with PripadPodani.
                    DetailPripadu.OdpovedHlavicka.TypDetailu = DetailPripaduDto.TypDetailu.Pripad;
                }

                if (xml.SelectSingleNode("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/NezpracovanaPodani") != null)
                {
                    DetailPripadu.OdpovedHlavicka.TypDetailu = DetailPripaduDto.TypDetailu.PripadPodani;

                    // Each NezpracovanaPodani element is walked child by child. The child
                    // element's name selects the loader; names not listed are ignored.
                    foreach (XmlNode podani in xml.SelectNodes("Result/Output/RawData/IkreDpnVratDetailPripaduOdpoved/OdpovedData/NezpracovanaPodani"))
                        foreach (XmlNode node in podani)
                        {
                            // This break leaves only the inner loop, so the next
                            // NezpracovanaPodani element is still entered and checked again.
                            if (this.tokenSource.Token.IsCancellationRequested)
                                break;

                            string typPodani = node.Name;
                            switch (typPodani)
                            {
                                case "PodaniRdpn1":
                                    DetailPripadu.LoadRdpn1(XmlTool.XmlNodeToDocument(node));
                                    break;

                                case "PodaniRdpn3":
                                    // An RDPN3 filing is loaded only when the service's
                                    // NestornovanePodani returns true for its node.
                                    if (!podaniPripaduService.NestornovanePodani(node))
                                        break;
                                    DetailPripadu.LoadRdpn3(XmlTool.XmlNodeToDocument(node));
                                    break;

                                case "PodaniHol":
                                    DetailPripadu.LoadHOL(XmlTool.XmlNodeToDocument(node));
                                    break;

                                case "PodaniPtdpn":
                                    DetailPripadu.LoadPTDPN(XmlTool.XmlNodeToDocument(node));
                                    break;
                            }
                        }
                }
            }
            else
                //Nelze provest srovnat vysledky .... volam metodu vratDetailPodani
                res = ZpracujZPodani();
            xml = null;
            detailPripaduRequestXml = null;
            return res;
            }
            finally
            {
                podaniPripaduService.Dispose();
            }
        }
        #endregion

        #region helpsMethods
        /// <summary>
        /// Je proveden test, ziskani detailu podani nebo detailu pripadu
        /// </summary>
        private bool IsReturnApplicationError(XmlDocument xml)
        {
            // Returns true only when Result/CSSZ/Result/Status is CHYBA. In that case it also sets
            // Result and ResultMessage, and the caller stops.
            bool retVar = false;

            //Aplikacni chyba a vraceni zbytku dat do OFFLINE modu
            if (xml.SelectSingleNode("Result/CSSZ/Result/Status") != null && xml.SelectSingleNode("Result/CSSZ/Result/Status").InnerText == "CHYBA")
            {
                // Two subcodes have their own codes, certificate verification and invalid ICPE.
                // Every other subcode, or a missing one, is reported as "no record found".
                if (xml.SelectSingleNode("Result/CSSZ/AplikacniStatus/SubKod") != null && xml.SelectSingleNode("Result/CSSZ/AplikacniStatus/SubKod").InnerText == "CHYBA_OVERENI_CERTIFIKATU")
                {
                    Logger.Warning(new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorChybaOvereniCertifikatu.ToString()));
                    Result = (int)CsszErrors.AppErrorChybaOvereniCertifikatu;
                }
                else if (xml.SelectSingleNode("Result/CSSZ/AplikacniStatus/SubKod") != null && xml.SelectSingleNode("Result/CSSZ/AplikacniStatus/SubKod").InnerText == "NEPLATNE_ICPE")
                {
                    Logger.Warning(new LoggerParams("NEPLATNE_ICPE", CsszErrors.CsszNeplatneIcpe.ToString()));
                    Result = (int)CsszErrors.CsszNeplatneIcpe;
                }
                else
                {
                    Logger.Warning(new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorNenalezenZadnyZaznam.ToString()));
                    Result = (int)CsszErrors.AppErrorNenalezenZadnyZaznam;
                }
                // ResultMessage becomes null when the response has no Popis element.
                ResultMessage = xml.SelectSingleNode("Result/CSSZ/AplikacniStatus/Popis")?.InnerText;
                Logger.Result();
                retVar = true;
            }
            return retVar;
        }
        /// <summary>
        /// Prideli detail Pripadu do classy pro nemanaged prostredi
        /// </summary>
        public string ToXml()
        {
            // Returns null when DetailPripadu is null, for example after Dispose.
            return DetailPripadu?.ToXml(this);
        }
        #endregion

        #region Startery dle pouziti, sestaveni

        /// <summary>
        /// Sestaveni pripadu - cssz
        /// </summary>
        public static RestorePripadu RestorePripaduFromCssz(RestoreSetting input, CancellationTokenSource token, WaitMultiForm waitForm)
        {
            // The instance is returned even after a cancel, so the caller reads Result,
            // ResultMessage and Canceled from it. Other exceptions are logged and rethrown.
            var retVar = new RestorePripadu(input, token);
            try
            {
                retVar.CsszAssembly(waitForm);
            }
            catch (OperationCanceledException)
            {
                retVar.ResultMessage = "Sestavení případu bylo stornováno.";
                retVar.Canceled = true;
                // 10028 is the result code this starter reports for a cancelled CSSZ assembly.
                retVar.Result = 10028;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, false);
                throw;
            }

            return retVar;
        }

        /// <summary>
        /// Sestaveni pripadu - BIS
        /// </summary>
        public static RestorePripadu RestorePripaduFromBIS(RestoreSetting input, CancellationTokenSource token, WaitMultiForm waitForm)
        {
            var retVar = new RestorePripadu(input, token);
            try
            {
                // Unlike the CSSZ starter, other exceptions propagate here without being logged in
                // this method.
                retVar.BisAssembly(waitForm);
            }
            catch (OperationCanceledException)
            {
                retVar.ResultMessage = "Sestavení případu bylo stornováno.";
                retVar.Canceled = true;
                // A cancelled BIS assembly reports -1 instead of 10028.
                retVar.Result = -1;
            }
            return retVar;
        }
        #endregion

        #region Provadene na poadvani

        /// <summary>
        /// Pokud se pri startu prenese notifikacni metoda
        /// (nyni je pouzita jen pro tisk), je instance tridy zbavena
        /// handleru a nasledne rozpojena
        /// </summary>
        public void Dispose()
        {

            // Only references are dropped, and the token source is left untouched. ToXml returns
            // null afterwards.
            DetailPripadu = null;
            this.frm = null;
            this.asyncResult = null;
            this.callback = null;
            Logger.ResultAndTrace();
        }
        /// <summary>
        /// Event metoda pro rusice
        /// </summary>
        public void Cancel()
        {
            // Sets the flag only and does not cancel the token. Of the loops in this class, only
            // ZpracujZPodani reads Canceled.
            this.Canceled = true;
        }
        /// <summary>
        /// Zmena informace v prubehove liste
        /// </summary>
        /// <param name="zprava"></param>
        private void AktualizujInfo(string zprava)
        {
            this.frm.lbl_Prubeh.Text = zprava;
        }
        /// <summary>
        /// Event metoda pro aktualizaci Progresbaru
        /// </summary>
        private void AktualizujPrubeh()
        {
            // One step per filing, matching the maximum set by NastavPrubeh from the same count.
            this.frm.Progress += 1;
        }
        /// <summary>
        /// Nastaveni poctu operaci progress baru
        /// </summary>
        /// <param name="max"></param>
        private void NastavPrubeh(int max)
        {
            // Called with the expected number of filings before the loop starts, so each
            // AktualizujPrubeh call advances the bar by one filing.
            this.frm.pbPrubeh.Maximum = max;
        }
        #endregion
    }

    /// <summary>
    /// Input pro restore pripadu
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class RestoreSetting : IDisposable
    {
        /// <summary>
        /// Plain values copied by the RestorePripadu constructor. UseDetailPripadu selects the CSSZ
        /// path.
        /// </summary>
        public string XmlUser;
        public string CisloRozhodnuti;
        public string Icpe;
        public bool UseDetailPripadu;

        /// <summary>
        /// Holds no resources, so Dispose does nothing.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
