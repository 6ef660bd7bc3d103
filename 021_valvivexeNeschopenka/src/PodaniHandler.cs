/*
 * Loads one submission from the server as JSON and exposes its decoded XML document, its state,
 * its history size and its latest history timestamp. LoadPodani catches every failure, logs it and
 * sets xmlAis to null, which is how callers recognise a failed load. Until LoadPodani runs, the
 * properties keep their defaults: id 0, an empty document, state S and 1.1.1900.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.logger;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Xml;

    [ComVisible(false)]
    public class PodaniHandler : IDisposable {

        public int idPodani {
            get;
            private set;
        } = 0;
        public XmlDocument xmlAis {
            get;
            private set;
        } = new XmlDocument();

        public string stavPodani {
            get;
            private set;
        } = "S";

        /// <summary>
        /// With the 1900 default, an age check treats a submission without history as untouched for
        /// a long time.
        /// </summary>
        public DateTime posledniCasOdeslani {
            get;
            private set;
        } = DateTime.Parse("1.1.1900 00:00:00");

        int _historieCount = 0;
        public int HistorieCount {
            get {
                return _historieCount;
            }
        }


        public Boolean Disposing { get; private set; } = false;

        public PodaniHandler() {
            Logger.Method();
        }

        /// <summary>
        /// Empties the XML document, and a second call does nothing.
        /// </summary>
        public void Dispose() {
            if (Disposing) {
                return;
            }
            Disposing = true;
            xmlAis?.RemoveAll();
        }

        public void LoadPodani(int idPodani, bool isViewOnly) {

            DateTime logMethod = Logger.MethodAndTrace();

            this.idPodani = idPodani;
            JObject podani = null;
            try {
                podani = new WsServices().DejPodani(idPodani, isViewOnly);
                // A missing xmlais key leaves xmlAis as the empty default document. An empty value
                // throws, and the catch below then sets xmlAis to null.
                if (JsonTool.SelectValue(podani, @"xmlais", out string xmlais)) {
                    if (!string.IsNullOrEmpty(xmlais)) {
                        xmlais = Base64.Decode(xmlais);
                        xmlAis.LoadXml(xmlais);
                    } else {
                        throw new CsszException(CsszErrors.AppErrorResponseIsEmpty, @"Podání neobsahuje původní dokument pro ČSSZ.");
                    }
                }

                if (JsonTool.SelectValue(podani, @"stav", out string stav)) {
                    // A null stav value falls back to S.
                    stavPodani = stav ?? "S";
                }

                // A missing historie key makes Count() throw on null, which also ends in the catch
                // with xmlAis set to null.
                _historieCount = podani[@"historie"].Count();
                if (podani[@"historie"].Count() > 0) {
                    // Entry 0 is used as the latest entry.
                    var posledniHistorie = podani[@"historie"][0];
                    if (posledniHistorie != null) {
                        // DateTime.Parse uses the current culture, and an unparsable value also
                        // ends in the catch.
                        posledniCasOdeslani = DateTime.Parse(posledniHistorie[@"casovaznacka"].ToString());
                    }
                }
            } catch (Exception ex) {
                Logger.Exception(ex);
                xmlAis = null;
            } finally {
                // The JSON is cleared whether or not loading succeeded.
                if (podani != null) {
                    podani.RemoveAll();
                    podani = null;
                }
            }

            Logger.ResultAndTrace(logMethod);
        }
    }
}
