/*
 * Wraps an optional WaitForm so that a running operation can be stopped from the UI. The
 * constructor wires the form's buttons to handlers that set IsCanceled or IsOffline, set the
 * matching ComStarter.Core flag and cancel the shared token source. Callers block on ShowDialog
 * and end the dialog from any thread with Close.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
    using valvivex.eNeschopenka.logger;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class WaitFormFactory : IDisposable
    {
        public bool IsCanceled { get; set; }
        public bool IsOffline { get; set; }

        /// <summary>
        /// Replaced by the constructor's token when one is given, so the caller sees a button click
        /// through its own source.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        private IWin32Window owner { get; set; } = new ParentWin32Window(0);

        private WaitForm waitForm { get; set; }
        public WaitFormFactory(CancellationTokenSource token, IWin32Window winOwner = null, bool showWaitForm = false)
        {
            if (winOwner != null)
            {
                owner = winOwner;
            }
            if (token != null)
            {
                tokenSource = token;
            }
            if (showWaitForm)
            {
                waitForm = new WaitForm();
                waitForm.btnCancel.Click += CancelButtonClick;
                waitForm.btnOffline.Click += OfflineButtonClick;
            }
        }

        public void Dispose()
        {
            waitForm?.Dispose();

            tokenSource = null;
        }
        public void ShowDialog()
        {
            // Does nothing when the factory was built without a form; otherwise blocks until the
            // dialog closes.
            waitForm?.ShowDialog(owner);
        }
        public void Close()
        {
            if (waitForm != null)
            {
                // From a worker thread, Close is marshalled onto the form's thread with Invoke,
                // which needs a live handle, so it is skipped when the form is disposed or not yet
                // created.
                if (waitForm.InvokeRequired)
                {
                    if (!waitForm.IsDisposed && waitForm.IsHandleCreated)
                    {
                        waitForm?.Invoke((Action)waitForm.Close);
                    }
                }
                else
                {
                    waitForm.Close();
                }
            }
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            IsCanceled = true;
            ComStarter.Core.CsszUserCancel = true;
            // Both buttons are disabled so a second click cannot fire; btnCancel also carries
            // DialogResult.Cancel, so this click ends the modal dialog as well.
            waitForm.btnCancel.Enabled = false;
            waitForm.btnOffline.Enabled = false;

            tokenSource.Cancel();
        }

        void OfflineButtonClick(object sender, EventArgs e)
        {
            IsOffline = true;
            ComStarter.Core.CsszOffline = true;
            waitForm.btnCancel.Enabled = false;
            // The offline button has no DialogResult, so the dialog stays open until Close is
            // called.
            waitForm.btnOffline.Enabled = false;

            tokenSource.Cancel();
        }
    }
}
