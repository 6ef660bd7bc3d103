/*
 * Wraps an optional WaitFrm and raises Ready when the caller should start its work: on the form's
 * Load when a form is shown, or at once from ShowDialog when it is not. The form gets the same
 * CancellationTokenSource, so its Cancel button cancels the caller's token.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Windows.Forms;

namespace valvivex.interaction
{
    [ComVisible(false)]
    public class WaitFormFactory : IDisposable
    {
        private WaitFrm waitForm { get; set; }
        private IWin32Window owner { get; set; } = new ParentWin32Window(0);
        /// <summary>
        /// Replaced by a non-null constructor token; otherwise this instance's own source goes to
        /// the form.
        /// </summary>
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        public WaitFormFactory(CancellationTokenSource token , IWin32Window winOwner = null , bool showWaitForm = false , int? showDelayTimeSec =null)
        {
            if (winOwner != null)
            {
                owner = winOwner;
            }

            if(token != null)
            {
                tokenSource = token;
            }

            if (showWaitForm)
            {
                waitForm = new WaitFrm(tokenSource , showDelayTimeSec);
                waitForm.Load += (s, e) => { OnReady(e); };
            }        
        }

        public void Dispose()
        {
            waitForm?.Dispose();
            tokenSource = null;
        }

        public event EventHandler Ready;

        protected virtual void OnReady(EventArgs e)
        {
            Ready?.Invoke(this, e);
        }

        /// <summary>
        /// With a form this blocks until the form closes, so Ready handlers should start work that
        /// later calls Close; without one, Ready runs synchronously on the calling thread.
        /// </summary>
        public void ShowDialog()
        {
            if (waitForm != null)
            {
                waitForm.Casovac.Enabled = true;
                waitForm.ShowDialog();
            }
            else
            {
                OnReady(EventArgs.Empty);
            }
        }
        public void Close()
        {
            if (waitForm != null)
            {
                // A call from another thread is marshalled to the form's thread, and skipped once
                // the form is disposed.
                if (waitForm.InvokeRequired)
                {
                    if (!waitForm.IsDisposed)
                    {
                        waitForm.Invoke(new Action(() => waitForm.Close()));
                    };
                }
                else
                {
                    waitForm.Close();
                }
            }
        }
    }
}
