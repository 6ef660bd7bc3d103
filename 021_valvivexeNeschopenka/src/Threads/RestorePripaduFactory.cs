/*
 * Builds a RestorePripadu on a background delegate while a modal wait dialog is shown, then keeps
 * the result in Pripad. Build starts the work with BeginInvoke, passing the wait form's token
 * source and progress form. Closing the dialog from the completion callback is what lets Build go
 * on to EndInvoke.
 */
using System;
using System.Threading;

namespace valvivex.eNeschopenka.Threads
{
    /// <summary>
    /// Umožňuje vytvořit objekt pomocí definice z RestoreSetting s možností zobrazit progress bar
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    internal class RestorePripaduFactory : IDisposable
    {
        /// <summary>
        /// Only drops the references to the pending call and delegate; it neither waits for nor
        /// cancels the background work.
        /// </summary>
        public void Dispose()
        {
            if (asyncResult != null)
                asyncResult = null;
            if (callback != null)
                callback = null;
        }

        /// <summary>
        /// Vstup pro PHD-ZD z CSSZ
        /// </summary>
        public RestorePripadu Pripad { get; private set; }

        /// <summary>
        /// Sestaví objekt
        /// </summary>
        /// <param name="rs"></param>
        public void Build(RestoreSetting rs)
        {
            using (var wait = new valvivex.eNeschopenka.UI.Forms.WaitProgressFormFactory(new eNeschopenka.UI.Forms.ParentWin32Window(0), true))
            {
                // When ComStarter.Core.BIS is false the case is restored from CSSZ, otherwise from
                // BIS.
                RestorePripaduCallback batchWork = !ComStarter.Core.BIS ? 
                    new RestorePripaduCallback(RestorePripadu.RestorePripaduFromCssz) : 
                    new RestorePripaduCallback(RestorePripadu.RestorePripaduFromBIS) ; 
                callback = batchWork;
                // The completion callback closes the wait form, which lets the modal ShowDialog
                // below return.
                asyncResult = batchWork.BeginInvoke(rs, wait.tokenSource, wait.waitFormMulti, (ar) => { wait.Close(); }, null);
                wait.ShowDialog();
                if (asyncResult.AsyncWaitHandle.WaitOne())
                {
                    var batchWorkResult = callback as RestorePripaduCallback;
                    if (batchWorkResult == null)
                        throw new InvalidOperationException(String.Format("Neočekávaný typ callbacku '{0}'.", callback.GetType()));
                    // EndInvoke hands back the built case and rethrows here any exception raised
                    // by the background work.
                    Pripad = batchWorkResult.EndInvoke(asyncResult);
                }
            }
        }

        /// <summary>
        /// Kontrakt pro volání mimo hlavní vlákno
        /// </summary>
        /// <param name="input"></param>
        /// <param name="token"></param>
        /// <param name="waitForm"></param>
        /// <returns></returns>
        private delegate RestorePripadu RestorePripaduCallback(RestoreSetting input, CancellationTokenSource token, WaitMultiForm waitForm);

        private IAsyncResult asyncResult { get; set; }

        private object callback { get; set; }

    }
}
