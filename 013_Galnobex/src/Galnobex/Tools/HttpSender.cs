/*
 * Runs HttpNetServices.SendingCall through an asynchronous delegate invocation and then waits for
 * it, so the caller still blocks until the SenderResult is ready. The tokenSource is handed to the
 * HttpClientSender, so cancelling it from another thread cancels the request. Dispose only drops
 * the stored async result and callback.
 */
using valvivex.HttpService;
using valvivex.HttpServiceEvents;
using valvivex.HttpServiceInterface;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Galnobex.Tools
{
    [ComVisible(false)]
    public class HttpSender : IDisposable
    {
        private delegate SenderResult SenderCallback(CancellationTokenSource tokenSource, SenderSettings settings);
        private System.IAsyncResult asyncResult { get; set; }
        private object callback { get; set; }
        public int? HttpStatus { get; private set; }
        public SenderSettings senderSettings { get; set; }

        /// <summary>
        /// Cancel potomka.
        /// </summary>
        public CancellationTokenSource tokenSource { get; set; } = new CancellationTokenSource();

        public HttpSender(SenderSettings senderSettings)
        {
            this.senderSettings = senderSettings;
        }

        public void Dispose()
        {
            asyncResult = null;
            callback = null;
        }

        /// <summary>
        /// Odeslání požadavku na WEBová rozhraní.
        /// </summary>
        public SenderResult SendToServer(SenderSettings settings)
        {
            // SendToServer uses its settings argument. The senderSettings property set by the
            // constructor is not read here.
            SenderCallback callbackFn = HttpNetServices.SendingCall;
            SenderResult senderResult = new SenderResult();

            callback = callbackFn;
            asyncResult = callbackFn.BeginInvoke(tokenSource, settings, null, null);
            // A timeout of -1 waits without limit. EndInvoke returns SendingCall's result, which
            // can be null, and rethrows any exception SendingCall threw.
            if (asyncResult.AsyncWaitHandle.WaitOne(-1))
            {
                SenderCallback call = callback as SenderCallback;
                if (call != null)
                {
                    senderResult = call.EndInvoke(asyncResult);
                }
                else
                {
                    throw new System.InvalidOperationException("Neznámy typ callbacku.");

                }
            }
            else
            {
                senderResult.json = null;
            }
            return senderResult;
        }
    }
}
