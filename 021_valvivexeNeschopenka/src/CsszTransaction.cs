/*
 * Sends one prepared eNeschopenka message to the server and builds the messages to be sent.
 * SendToServer wraps the consumer, message, user and initialize data in a ParamsWriter and runs
 * CsszTrans.CsszTransCall on a background delegate while a modal wait form is shown. It then
 * collects the IResult, the result object and any exception through EndInvoke. The shared offline,
 * cancel and BIS flags on ComStarter.Core decide whether the online attempt runs at all and
 * whether its result is replaced by a CsszOfflineModeWriter. PrepareXml and PrepareXmlWithSign
 * build messages through CsszMessageFactory.
 */
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.UI.Tools.Helpers;
using valvivex.eNeschopenka.xmlSender;
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using valvivex.eNeschopenka.UI.Tools.Xml;
using valvivex.eNeschopenka.logger;

namespace valvivex.eNeschopenka
{
    /// <summary>
    /// Záležitost ke komunikaci se serverem
    /// </summary>
    [ComVisible(false)]
    class CsszTransaction : IDisposable
    {
        /// <summary>
        /// Starts with an empty epnResult, so csszResult is non-null even when SendToServer takes
        /// only the offline path.
        /// </summary>
        public CsszTransaction()
        {
            Logger.Method();
            csszResult = new epnResult();
        }

        #region Asynchronní odpověď ze serveru
        /// <summary>
        /// Čekací handle na event
        /// </summary>
        IAsyncResult asyncResult { get; set; }
        /// <summary>
        /// Callback delegáta 
        /// </summary>
        object callback { get; set; }

        /// <summary>
        /// Mirrors CsszTrans.CsszTransCall so it can be run with BeginInvoke/EndInvoke; the out
        /// parameters carry the server result and any CsszException back.
        /// </summary>
        private delegate IResult CsszTransCallback(
            System.Threading.CancellationToken token,
            ParamsWriter input,
            out epnResult csszResult, out CsszException exc);
        #endregion Asynchronní odpověď ze serveru

        public CsszException Exception { get; private set; }

        /// <summary>
        /// Rezultát komunikace se serverem CSSZ.
        /// </summary>
        public epnResult csszResult { get; private set; }

        /// <summary>
        /// Disposes the result and exception held here and drops the delegate references; the
        /// IResult returned earlier by SendToServer is not disposed.
        /// </summary>
        public void Dispose()
        {
            csszResult?.Dispose();
            Exception?.Dispose();
            if (callback != null)
                callback = null;
            if (asyncResult != null)
                asyncResult = null;
            Logger.Result();
        }

        #region IResult SendToServer(ISoapConsumerContract consumer, Input input, XmlDocument message)
        /// <summary>
        /// V okně čekání pošle zprávu na CSSZ asynchronně a vrátí výsledek.
        /// </summary>
        public IResult SendToServer(ISoapConsumerContract consumer, CsszMessageCustom csszMessage, UserXml userXml, IServerIDInitializeDoc initializeXml, CancellationTokenSource token)
        {
            Logger.Method();
            IResult toReturn = null;
            ParamsWriter input = new ParamsWriter(consumer, csszMessage, userXml, initializeXml);
            #region Wait form
            if (!ComStarter.Core.CsszOffline && !ComStarter.Core.BIS) //Tady nemůže být this, jelikož BIS neumží alcatraz, ale pouze window.form.
            {
                System.Windows.Forms.IWin32Window owner = new ParentWin32Window(0);
                using (WaitFormFactory wait = new WaitFormFactory(token, owner, userXml.ShowWaitForm))
                {
                    CsszTransCallback c = new CsszTransCallback(CsszTrans.CsszTransCall);
                    callback = c; //Uchová callback delegáta
                    epnResult csszResult = new epnResult();
                    CsszException exc;
                    // Background work starts before the dialog opens, and the completion callback
                    // closes the wait form so that ShowDialog returns. The out arguments passed
                    // here are not the delegate's results; those come back from EndInvoke below.
                    asyncResult = c.BeginInvoke(wait.tokenSource.Token, input,
                        out csszResult,
                        out exc,
                        (ar) => { 
                            wait.Close(); //Po dokončení práce na pozadí okno dialogu ukončí. 
                        }
                        , null
                    );
                    Exception = exc ?? this.Exception;
                    //Zobrazí okno čekání na dokončení práce na pozadí, pokud uživatel ukončí byl by to problém při odesílání do vzdáleného systému, proto musí být i při ukončené formu udržen spuštěný callback.
                    wait.ShowDialog();
                    //Čeká na dokončení asynchronního callbacku
                    if (asyncResult.AsyncWaitHandle.WaitOne(Timeout.Infinite))
                    {
                        // ShowDialog can also return because the user closed the form, so the
                        // infinite wait above blocks until the background call really ends. The
                        // delegate kept as object is matched back to its type, EndInvoke returns
                        // the IResult and out values, and an exception thrown inside the call is
                        // rethrown by EndInvoke.
                        if (callback is CsszTransCallback cc)
                        {
                            epnResult cssz;
                            CsszException exception;
                            toReturn = cc.EndInvoke(out cssz, out exception, asyncResult);
                            Exception = exception ?? this.Exception;
                            this.csszResult = cssz;
                        }
                        else
                            throw new InvalidOperationException($"Neočekávaný typ callbacku {callback.GetType()}");
                    }
                    // A cancelled or offline wait form marks the protocol state as "S" on the
                    // result just returned.
                    if (wait.IsCanceled || wait.IsOffline) this.csszResult.StavProtokolu = "S";
                    // Offline is sticky: once set, a later successful wait does not clear it,
                    // whereas the cancel flag is overwritten on every call.
                    ComStarter.Core.CsszOffline = ComStarter.Core.CsszOffline || wait.IsOffline;
                    ComStarter.Core.CsszUserCancel = wait.IsCanceled;
                }
            }
            #endregion
            #region offline
            // Runs after an online attempt was cancelled or went offline, and directly when
            // offline or BIS skipped the wait form. The cancel flag is reset so the next send is
            // attempted online again, and the result becomes a CsszOfflineModeWriter over the same
            // input.
            if (ComStarter.Core.CsszOffline || ComStarter.Core.CsszUserCancel || ComStarter.Core.BIS)
            {
                ComStarter.Core.CsszUserCancel = false;
                toReturn = new CsszOfflineModeWriter(input);
                csszResult.OfflineMode = ComStarter.Core.CsszOffline;
                // BIS sends are reported as "Success", offline or cancelled ones as "Cancel"; for
                // example, BIS true with CsszOffline false gives OfflineMode false and
                // HttpStatusCssz "Success".
                csszResult.HttpStatusCssz = ComStarter.Core.BIS ? "Success" : "Cancel";
            }
            #endregion offline
            Logger.Result();
            return toReturn;
        }
        #endregion IResult SendToServer(ISoapConsumerContract consumer, Input input, XmlDocument message)

        #region CsszMessageCustom PrepareXml(User user, ISoapConsumerContract consumer, XmlDocument messageXml)
        /// <summary>
        /// Připravuje zprávu.
        /// </summary>
        public CsszMessageCustom PrepareXml(User user, ISoapConsumerContract consumer, XmlDocument messageXml, int cisloProtokolu)
        {
            CsszParamsFactory csszParamsFactory = new CsszParamsFactory(user, consumer, messageXml);
            CsszMessageFactory t = new CsszMessageFactory();
            CsszMessageCustom toReturn = t.Create(csszParamsFactory);
            // Only this variant stamps the protocol number; PrepareXmlWithSign leaves idProtokol
            // as the factory set it.
            toReturn.idProtokol = cisloProtokolu;
            return toReturn;
        }
        #endregion CsszMessageCustom PrepareXml(User user, ISoapConsumerContract consumer, XmlDocument messageXml)

        #region CsszMessageCustom PrepareXmlWithSign(User user, ISoapConsumerContract consumer, XmlDocument messageXml)
        /// <summary>
        /// Připravuje zprávu s podpisem.
        /// </summary>
        public CsszMessageCustom PrepareXmlWithSign(User user, ISoapConsumerContract consumer, XmlDocument messageXml)
        {
            CsszParamsFactory csszParamsFactory = new CsszParamsFactory(user, consumer, messageXml);
            CsszMessageFactory t = new CsszMessageFactory();
            return t.CreateWithSign(csszParamsFactory);
        }
        #endregion CsszMessageCustom PrepareXmlWithSign(User user, ISoapConsumerContract consumer, XmlDocument messageXml)

    }
}
