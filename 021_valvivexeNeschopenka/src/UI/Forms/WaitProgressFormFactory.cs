/*
 * Applies the same pattern to a WaitMultiForm, which is created by default. Its cancel and offline
 * buttons set IsCanceled or IsOffline, disable both buttons and cancel tokenSource. No external
 * token is accepted and no ComStarter.Core flags are set, so callers read the outcome only from
 * this object and its token source.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
    using valvivex.eNeschopenka.logger;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class WaitProgressFormFactory : IDisposable
    {
        public bool IsCanceled { get; set; }
        public bool IsOffline { get; set; }

        /// <summary>
        /// Always created here; callers watch this public field's token to learn of a click.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        private IWin32Window owner { get; set; } = new ParentWin32Window(0);

        public WaitMultiForm waitFormMulti { get; private set; }
        public WaitProgressFormFactory(IWin32Window winOwner, bool showWaitForm = true)
        {
            if (winOwner != null)
            {
                owner = winOwner;
            }

            if (showWaitForm)
            {
                waitFormMulti = new WaitMultiForm();
                waitFormMulti.btnCancel.Click += CancelButtonClick;
                waitFormMulti.btnOffline.Click += OfflineButtonClick;
            }
        }

        public void Dispose()
        {
            waitFormMulti?.Dispose();

            tokenSource = null;
        }
        public void ShowDialog()
        {
            waitFormMulti?.ShowDialog(owner);
        }
        public void Close()
        {
            if (waitFormMulti != null)
            {
                if (waitFormMulti.InvokeRequired)
                {
                    // A call from another thread is run through Invoke on the form's thread, and
                    // is skipped once the form is disposed.
                    if (!waitFormMulti.IsDisposed)
                    {
                        waitFormMulti?.Invoke((Action)waitFormMulti.Close);
                    }
                }
                else
                {
                    waitFormMulti.Close();
                }
            }
        }
        void CancelButtonClick(object sender, EventArgs e)
        {
            IsCanceled = true;

            // Disabling both buttons before cancelling prevents a repeated click.
            waitFormMulti.btnCancel.Enabled = false;
            waitFormMulti.btnOffline.Enabled = false;

            tokenSource.Cancel();
        }

        void OfflineButtonClick(object sender, EventArgs e)
        {
            IsOffline = true;

            waitFormMulti.btnCancel.Enabled = false;
            waitFormMulti.btnOffline.Enabled = false;

            // Cancels the same token as the cancel button; only IsOffline tells the two outcomes
            // apart.
            tokenSource.Cancel();
        }
    }
}
