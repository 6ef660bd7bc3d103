/*
 * Downloads the submissions of one case from the inner DPN service and answers status questions
 * about them. The constructor stores the Icpe, case number and cancellation source. Download must
 * succeed before StavPodaniDpn or NestornovanePodani can find anything, because both query the XML
 * it stores in PodaniPripaduXml. Errors are logged and turned into false or an empty status rather
 * than thrown, with a readable reason left in ResultMessage where Download fails. Dispose releases
 * the downloaded XML and the cancellation source, so the caller hands over ownership of that
 * source.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using System.Xml.Linq;
using valvivex.eNeschopenka.logger;
using valvivex.eNeschopenka.Tools.Xml;

namespace valvivex.eNeschopenka
{
    [ComVisible(false), Guid("3B8A4777-0BB1-404B-9750-41D3FA23ECA4")]
    class PodaniPripaduServices : IDisposable
    {
        [ThreadStatic]
        CancellationTokenSource tokenSource;
        [ThreadStatic]
        private Xml _podaniPripaduXml;
        [ThreadStatic]
        private string _resultMessage;
        [ThreadStatic]
        private XDocument _requestXml;
        private string icpe;

        /// <summary>
        /// Logging switch named after the class in lower case and passed to the Logger calls, so
        /// interface tracing can be switched per class; its default value is "1".
        /// </summary>
        internal static BooleanSwitch ssIntf = new BooleanSwitch(typeof(PodaniPripaduServices).Name.ToLowerInvariant(), string.Format("Protokoluje rozhraní {0}", typeof(PodaniPripaduServices)), "1");
        private string cisloRozhodnuti;

        public bool Disposing { get; private set; }

        public Xml PodaniPripaduXml
        {
            get { return _podaniPripaduXml; }
            private set { _podaniPripaduXml = value; }
        }

        public string ResultMessage
        {
            get { return _resultMessage; }
            private set { _resultMessage = value; }
        }

        public XDocument RequestXml
        {
            get { return _requestXml; }
            set { _requestXml = value; }
        }

        public PodaniPripaduServices(string icpe, string idPripadu, CancellationTokenSource tokenSource)
        {
            Logger.Method(ssIntf);
            this.icpe = icpe;
            this.cisloRozhodnuti = idPripadu;
            // The source is disposed together with this object, so it must not be used by work
            // that outlives it.
            this.tokenSource = tokenSource;
        }

        public void Dispose()
        {
            if (Disposing) return;
            Disposing = true;

            PodaniPripaduXml?.Dispose();
            tokenSource?.Dispose();
            Logger.Result(ssIntf);
        }

        public bool Download(string xmlUser, bool removeNamespaces = false)
        {
            Logger.Method(ssIntf);
            try
            {
                RequestXml = new XDocument();
              
                string returnXml = string.Empty;

               // One request asks for four submission types at once, RDPN1, HOL, PTDPN and RDPN3,
               // each as its own TypPodani element beside the case number and Icpe.
               RequestXml.Add(new XElement(XName.Get("PozadavekData"),
                    new XElement(XName.Get("CisloRozhodnuti"), cisloRozhodnuti),
                    new XElement(XName.Get("Icpe"), icpe),
                    new XElement(XName.Get("TypPodani"), "RDPN1"),
                    new XElement(XName.Get("TypPodani"), "HOL"),
                    new XElement(XName.Get("TypPodani"), "PTDPN"),
                    new XElement(XName.Get("TypPodani"), @"RDPN3")
                    ));

                Logger.Info(ssIntf, "Donwload.VratPodaniPripaduStr",
                    new LoggerParams("xmlData", RequestXml.Root),
                    new LoggerParams("xmlUser", xmlUser));
                int ret = ComStarter.Inner.DPN.VratPodaniPripaduStr(RequestXml.ToString(), xmlUser, out returnXml, tokenSource);

                // Cancellation is checked before the result code, so a cancelled call returns
                // false without setting ResultMessage or storing any response.
                if (tokenSource.Token.IsCancellationRequested)
                {
                    Logger.Info(ssIntf, "Download.IsCancellationRequested|true");
                    return false;
                }

                if (ret == 0)
                {
                    Logger.Info(ssIntf, "Download.VratPodaniPripaduStr.Result",
                        new LoggerParams("result", ret.ToString()),
                        new LoggerParams("returnXml", returnXml));
                    // Stripping namespaces lets unprefixed XPath such as the one in StavPodaniDpn
                    // match elements that were namespaced in the response.
                    PodaniPripaduXml = removeNamespaces ? new Xml(XmlTool.RemoveAllNamespaces(returnXml)) : new Xml(returnXml);


                }
                // A zero result whose XML carries the NENALEZEN_ZADNY_ZAZNAM subcode also counts
                // as not found; the parsed XML stays stored, but false is returned. Any nonzero
                // code is replaced by the same not-found code.
                if (ret != 0 || returnXml.Contains("<SubKod>NENALEZEN_ZADNY_ZAZNAM</SubKod>"))
                {
                    ret = (int)CsszErrors.AppErrorNenalezenZadnyZaznam;
                    ResultMessage = "Nebyl nalezen žádný záznam vyhovující Vašemu požadavku.";
                    Logger.Result(new LoggerParams("return", ret.ToString()),
                        new LoggerParams("APLIKACNI_CHYBA", CsszErrors.AppErrorNenalezenZadnyZaznam.ToString()));
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including an unparsable response, leaves its message for the
                // caller and returns false.
                ResultMessage = ex.Message;
                Logger.Exception(ex, false);
                return false;
            }
            Logger.Result(ssIntf);
            return true;
        }

        public string StavPodaniDpn(string typPodani, string datumPodani)
        {
            Logger.Method(ssIntf);
            string stavPodani;
            try
            {
                // The type is uppercased and both values are inserted literally, so "rdpn3"
                // matches a TypPodani text of RDPN3; the PodaniDpn having both that type and that
                // issue date supplies its StavPodani.
                stavPodani = PodaniPripaduXml.SelectSingleValue($"//PodaniDpn[.//TypPodani[text()=\"{typPodani.ToUpper()}\"] and .//DatumVystaveni[text()=\"{datumPodani}\"]]/StavPodani");
                Logger.Result(ssIntf);
                
            }
            catch (Exception ex)
            {
                // Failures, such as no XML downloaded yet, give an empty status instead of an
                // exception.
                Logger.Exception(ex, false);
                stavPodani = "";
            }
            return stavPodani;
        }
      

        /// <summary>
        /// Vrací true v případě, že RDPN nebylo stornováno
        /// </summary>
        public bool NestornovanePodani(System.Xml.XmlNode nezpracovanePodani)
        {
            Logger.Method(ssIntf);
            bool nestornovano = true;
            // A missing node is treated as not cancelled.
            if (nezpracovanePodani == null)
            {
                Logger.Result();
                return nestornovano;
            }
            try
            {

                // Only RDPN3 submissions are checked; any other node name keeps the default true.
                if (nezpracovanePodani.Name == "PodaniRdpn3")
                {
                    var datumUkonceni = nezpracovanePodani.SelectSingleNode("PracovniNeschopnost/DatumVystaveniUkonceni")?.InnerText;
                    // The end-of-incapacity issue date is the lookup key; only status STR counts
                    // as cancelled, so an empty status from a failed lookup also yields true.
                    nestornovano = StavPodaniDpn("RDPN3", datumUkonceni) != "STR";
                }
                Logger.Result(ssIntf);
            }
            catch (Exception ex)
            {
                // An exception leaves the result at true.
                Logger.Exception(ex, false);
            }
            return nestornovano;
        }


    }
}
