/*
 * Runs an HTTP JSON request on a background delegate while a modal wait form is shown. JsonSend
 * wraps SendingCall from the HttpSenderCall base in a delegate and starts it only when the wait
 * form raises Ready. The completion callback closes the form, which ends ShowDialog. The method
 * then waits on the async handle and collects the SenderResult with EndInvoke. The
 * CancellationTokenSource is shared by the wait form and the request, and Dispose releases it.
 */
using System;
using System.Threading;
using valvivex.Tools;
using valvivex.interaction.logger;
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace valvivex.interaction
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(false)]
    public class HttpSender : HttpSenderCall, IDisposable
    {
        #region Private
        private IAsyncResult asyncResult { get; set; }
        private object callback { get; set; }
        #endregion

        #region Public
        public int? HttpStatus { get; private set; }

        /// <summary>
        /// The same token source goes to the wait form and to SendingCall, so cancelling in the
        /// form can reach the running request.
        /// </summary>
        public CancellationTokenSource tokenSource { get; set; } = new CancellationTokenSource();
        #endregion

        #region Konstruktor + destruktor

        public HttpSender()
        {
        }

        public void Dispose()
        {
            Logger.Method();
            asyncResult = null;
            callback = null;
            tokenSource?.Dispose();
            Logger.Result();
        }
        #endregion

        #region Delegat
        /// <summary>
        /// Matches the signature of SendingCall so it can be called through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        delegate SenderResult SenderCallback(CancellationTokenSource tokenSource, ServerSettings serverSettings, RequestSettings requestSettings);
        #endregion

        public SenderResult JsonSend(ServerSettings serverSettings, RequestSettings requestSettings)
        {
            Logger.Method();
            SenderCallback asyncCallBack = new SenderCallback(SendingCall);
            SenderResult result = new SenderResult();
            System.Windows.Forms.IWin32Window parentInterface = new ParentWin32Window(0);

            using (WaitFormFactory wait = new WaitFormFactory(tokenSource, parentInterface, requestSettings.ShowWaitForm, requestSettings.DelayCancelButtonSec))
            {
                // Stored as object and type-checked before EndInvoke.
                callback = asyncCallBack;

                // Starting the request from Ready ties it to the dialog being shown. The
                // completion delegate closes the dialog, so the blocking ShowDialog call below
                // returns only once the request has finished or failed.
                wait.Ready += (s, e) =>
                {
                    // Je-li formulář odeslání připraven ke ukázání (navázal se formulář čekání) nastartuj asynchron.
                    asyncResult = asyncCallBack.BeginInvoke(tokenSource, serverSettings, requestSettings, delegate (IAsyncResult ar) { wait.Close(); }, null);
                };

                // Vykresli formulář čekání
                wait.ShowDialog();

                // Dokud není hotov asynchroní proces, pak čekej nekončně
                if (asyncResult.AsyncWaitHandle.WaitOne(-1))
                {
                    if (callback is SenderCallback senderCallback)
                    {
                        // EndInvoke returns the result of SendingCall and rethrows any exception
                        // that SendingCall raised on the background thread.
                        result = senderCallback.EndInvoke(asyncResult);
                    }
                    else
                    {
                        InvalidOperationException cbMismatch = new InvalidOperationException(Localization.GetResource("unexpectedCallback", callback.GetType().ToString()));
                        Logger.Exception(cbMismatch, false);
                        throw cbMismatch;
                    }
                }
            }
            return result;

        }
    }
}
