/*
 * Sends queued submissions. Loop first tries to leave offline mode by testing the service, then
 * checks the server with KeepAlive, and when it answers hands submissions in state F and then S to
 * CheckPodani. CheckPodani fetches the list through NeodeslanePodani and passes each item to
 * SendPodani. SendPodani reloads the item with PodaniHandler, decides whether it may be sent, and
 * sends it through a consumer, a transaction and a fresh User. The shared UserXml is changed in
 * place on the way, and the Running and QueueLastLoop setters copy their values into
 * ComStarter.Core.
 */
namespace valvivex.eNeschopenka {
    using valvivex.eNeschopenka.dto;
    using valvivex.eNeschopenka.logger;
    using valvivex.eNeschopenka.Services.SoapServiceClients;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Xml;

    [ComVisible(false)]
    public class Fronta : IDisposable {
        #region PROPERTY
        /// <summary>
        /// Owned by this instance, because Dispose disposes it.
        /// </summary>
        public User User {
            get;
            set;
        }

        DateTime _lastLoop = default;
        /// <summary>
        /// Each write is also copied to ComStarter.Core.QueueLastLoop.
        /// </summary>
        public DateTime QueueLastLoop {
            get {
                return _lastLoop;
            }
            set {
                _lastLoop = value;
                ComStarter.Core.QueueLastLoop = value;
            }
        }


        bool _running = false;
        /// <summary>
        /// Loop sets it to true, and Dispose is the only place shown that sets it back to false.
        /// Each write is copied to ComStarter.Core.QueueRunning.
        /// </summary>
        public bool Running {
            get {
                return _running;
            }
            set {
                _running = value;
                ComStarter.Core.QueueRunning = value;
            }
        }

        /// <summary>
        /// Given by the caller and disposed by Dispose. SendPodani writes the SSL hash and
        /// ShowWaitForm into it before each send.
        /// </summary>
        private UserXml userXml { get; set; }

        private XmlDocument xmlUser {
            get {
                return userXml.XmlUser;
            }
        }
        /// <summary>
        /// Created in the constructor and disposed by Dispose. Loop works with its own local
        /// WsServices, and SendPodani uses the one passed in.
        /// </summary>
        private WsServices ws { get; set; }

        #endregion

        #region DECLARE

        public Boolean Disposing { get; private set; } = false;

        /// <summary>
        /// Maximalni doba doručování jedné zprávy
        /// </summary>
        public int Timeout { get; set; } = 300000;

        #endregion

        #region FUNCTION

        /// <summary>
        /// Passed to every SendToServer call, so all sends from this queue share one token source.
        /// </summary>
        CancellationTokenSource tokenSource = new CancellationTokenSource();

        /// <summary>
        /// When false, SendPodani sends without checking the time of the last send.
        /// </summary>
        private bool timeTest = true;
        /// <summary>
        /// Nová instance fronty
        /// </summary>
        /// <param name="xmlUser">XML soubor <seealso cref="Uzivatel.xml"/></param>
        /// <param name="user"><seealso cref="User"/></param>
        /// <param name="timeTest">Zda zkontrolovat čas posledního pokusu eodeslaní</param>
        public Fronta(UserXml userXml, User user, bool timeTest = true) {
            Logger.Method();
            this.userXml = userXml;
            this.User = user;
            ws = new WsServices();
            this.timeTest = timeTest;
        }

        /// <summary>
        /// A second call returns at once because of the Disposing flag. It disposes the UserXml and
        /// User given to the constructor, so the caller must not keep using them.
        /// </summary>
        public void Dispose() {
            if (Disposing) {
                return;
            }
            Disposing = true;
            Running = false;
            ws.Dispose();
            if (User != null) {
                this.User?.Dispose();
            }
            userXml.Dispose();
            Logger.Result();
        }
        /// <summary>
        /// Hlavní obsluha fronty.
        /// </summary>
        /// <param name="stateInfo">Token aplikace</param>
        public void Loop(object stateInfo) {

            var log = Logger.Method();

            Running = true;
            try {
                // In offline mode the service is first probed with an empty PozadavekData request.
                // A result of 0 clears the flag, so the online branch below can still run in this
                // same pass.
                if (ComStarter.Core.CsszOffline) {
                    // Set before ToXml, so the settings sent with the test have the wait form
                    // turned off.
                    userXml.ShowWaitForm = false;
                    string userXmlText = userXml.ToXml();

                    if (ComStarter.Inner.DPN.TestServiceStr(@"<PozadavekData></PozadavekData>", userXmlText, out string serviceResult) == 0) {
                        //test serveru proběhl bez chyby
                        ComStarter.Core.CsszOffline = false; // vypnutí offline modu
                        Logger.Warning("Automaticke vypnuti offline modu");
                    }

                }

                if (!ComStarter.Core.CsszOffline) {
                    // This local instance hides the ws field and is disposed at the end of the
                    // block.
                    using (WsServices ws = new WsServices()) {

                        // test VALVIVEX serveru
                        ComStarter.Core.ValvivexOffline = !ws.KeepAlive(ComStarter.Core.GetUrl());
                        
                        // Nothing is sent when KeepAlive fails. The outcome is stored in
                        // ComStarter.Core.ValvivexOffline for other code to read.
                        if (!ComStarter.Core.ValvivexOffline) {
                            // Written straight to ComStarter.Core, so the _lastLoop field behind
                            // QueueLastLoop is not updated here.
                            ComStarter.Core.QueueLastLoop = DateTime.Now;
                            CheckPodani(@"F", ws); // zpracování na fallback - naformátované dokumenty
                            CheckPodani(@"S", ws);// zpracování na stav "S" - přímo podaná data
                        }
                    }
                }
            } catch (CsszException) when (!ComStarter.Core.CsszOffline) {
                // The filters are checked when the exception is thrown. While online, a
                // CsszException passes out unchanged and any other exception is wrapped as
                // CsszErrors.Unknown. While offline, every exception is only logged and Loop
                // returns normally.
                throw;
            } catch (Exception ex) when (!ComStarter.Core.CsszOffline) {
                throw new CsszException(ex, CsszErrors.Unknown);
            } catch (Exception ex) {
                Logger.Exception(ex);
            }

            Logger.Result(log);

        }

        #endregion

        /// <summary>
        /// Fetches the submissions in the given state and sends them in list order, stopping early
        /// only if SendPodani returns false. A null list means nothing is done.
        /// </summary>
        private void CheckPodani(string stav, WsServices ws) {
            using (var protokols = NeodeslanePodani(stav)) {
                if (protokols != null) {
                    Logger.Info(new LoggerParams("CheckPodaniStav", stav), new LoggerParams("PocetNeodeslanychPodani", protokols.Count(-1).ToString()));
                    // The index runs from 0 to Count() - 1 over Protokoly.Protokoly.
                    for (var i = 0; i <= protokols.Count() - 1; i++) {
                        if (!SendPodani(protokols.Protokoly.Protokoly[i], stav, ws)) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the submission from the server, so the state and history checks use current data
        /// rather than the list entry. isViewOnly is passed as false.
        /// </summary>
        public bool SendPodani(Protokol protokol, string stav, WsServices ws) {

            using (PodaniHandler podani = new PodaniHandler()) {
                podani.LoadPodani(protokol.IdProtokol, false);

                //Test posledního času zpracování se provádí kvůli tomu, že více aplikací s jedno uživatelským účtem do eNeschopenek
                //může dané podání zpracovávat současně
                var wasAlreadyEdited = podani.posledniCasOdeslani < DateTime.Now.AddMilliseconds(-(Timeout + 10000));
                // With timeTest false the age check is skipped.
                var allowSend = timeTest ? wasAlreadyEdited : true;

                // 101 or more history entries stop further sending, and the submission is written
                // back with state X instead.
                if (podani.HistorieCount > 100) {
                    Logger.Info("ToManyResponse", new LoggerParams(@"idprotokol", protokol.IdProtokol.ToString()));
                    ws.ZapisOdpoved(ComStarter.Core.GetUrl(), podani.idPodani, null, null, @"X"); // ToManyResponse
                } else {
                    // xmlAis is null when LoadPodani failed. The reloaded state must still equal
                    // the state being processed, since it may have changed after the list was
                    // fetched.
                    if (podani.xmlAis != null && podani.stavPodani.Equals(stav)) {
                        if (allowSend) {

                            // The consumer is looked up by the upper-cased submission type. When
                            // none matches, nothing is sent and true is still returned.
                            ISoapConsumerContract consumer = ConsumerManager.AllocationSoapByShortName(protokol.TypPodani.ToUpper());
                            if (consumer != null) {
                                Logger.Info("Send podani", new LoggerParams(@"idprotokol", protokol.IdProtokol.ToString()), new LoggerParams(@"xmlAis", podani.xmlAis?.DocumentElement?.OuterXml.ToString()));
                                using (CsszXmlReader request = new CsszXmlReader(podani.xmlAis.DocumentElement.OuterXml, consumer.ID)) {
                                    using (CsszTransaction transaction = new CsszTransaction()) {
                                        // Copies the hash found in the request into the
                                        // SSLCertifikat/Hash element of the shared UserXml, when
                                        // that element exists.
                                        if (request.SslCertificateHash() != null) {
                                            userXml.SslCertificateHash = request.SslCertificateHash();
                                        }
                                        userXml.ShowWaitForm = false;
                                        // Constructing User also sets ComStarter.Core.User to the
                                        // new instance.
                                        using (User user = new User(userXml, consumer, ComStarter.Core.InitializeXml)) {
                                            // PrepareXml builds the message that SendToServer
                                            // sends, so it must run first.
                                            var msgOut = transaction.PrepareXml(user, consumer, request.XmlDocument, podani.idPodani);
                                            transaction.SendToServer(consumer, msgOut, userXml, ComStarter.Core.InitializeXml, this.tokenSource);
                                        }
                                    }
                                }
                                return true;
                            }
                        }
                    }
                }
            }

            // Reached when the submission is skipped or marked X, and the result here is true as
            // well.
            return true;
        }

        /// <summary>
        /// Looks for KlientInfo/OrganizaceInfo/CisloCertifikatu under the first child of the body,
        /// using the urn1 and urn2 prefixes, which ns must map. It returns false when the body is
        /// null or the node is missing.
        /// </summary>
        private bool SetSslCertificateFromPodani(XmlNode xmlTagBody, XmlNamespaceManager ns = null) {

            if (xmlTagBody != null) {
                XmlNode xmlTagBodyChild = xmlTagBody.FirstChild;
                try {
                    xmlTagBodyChild = xmlTagBodyChild?.SelectSingleNode("urn1:KlientInfo/urn2:OrganizaceInfo/urn2:CisloCertifikatu", ns);
                    if (xmlTagBodyChild == null) {
                        return false;
                    }
                    // The user XML is changed only when its Hash element exists, and the method
                    // returns true either way.
                    if (xmlUser.SelectSingleNode(@"/Uzivatel/SSLCertifikat/Hash") != null) {
                        xmlUser.SelectSingleNode(@"/Uzivatel/SSLCertifikat/Hash").InnerText = xmlTagBodyChild.InnerText;
                    }
                } finally {
                    xmlTagBodyChild = null;
                }
            } else {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Asks for submissions in the upper-cased state with Frontovat N. The WsServices used for
        /// the call is disposed once the list is returned.
        /// </summary>
        private SeznamProtokolu NeodeslanePodani(string stav) {
            WsFilter wsFilter = new WsFilter {
                Stav = stav.ToUpper(),
                Frontovat = @"N"
            };
            using (WsServices wsSeznam = new WsServices()) {
                return wsSeznam.DejSeznamAsObject(wsFilter);
            }
        }
    }
}
