/*
 * Shows a modal "operation in progress" window that stays open until a background observable
 * produces its first item, fails or completes. The constructor subscribes, shows the dialog,
 * blocks until the dialog closes, and then disposes the subscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Forms;
using System.Threading;

namespace raldezo
{
    public class InProgressForm : Form
    {
        private IDisposable backgroundProcessSubscription;
        private IContainer components = null;
        private Label label1;

        public InProgressForm(IObservable<object> backgroundProcess, int parentHwnd)
        {
            this.InitializeComponent();

            // Notifications are moved onto the constructing thread's synchronization context so
            // that Close runs on the UI thread. The form therefore has to be constructed on a
            // thread that has such a context.
            this.backgroundProcessSubscription = backgroundProcess.ObserveOn(
                SynchronizationContext.Current).Subscribe(o =>
                {
                    this.Close();
                }, ex =>
                {
                    this.Close();
                },
                () =>
                {
                    this.Close();
                });

            // A handle of zero means no owner window. Otherwise the handle becomes the owner,
            // reusing a NativeWindow already attached to it in this process when one exists.
            if (parentHwnd == 0)
            {
                this.ShowDialog();
            }
            else
            {
                IWin32Window containing = (IWin32Window)NativeWindow.FromHandle(new IntPtr(parentHwnd)) ?? new AuthTest.WindowWrapper(new IntPtr(parentHwnd));
                this.ShowDialog(containing);
            }

            // This runs only after ShowDialog returns, so later notifications no longer reach the
            // closed form.
            this.backgroundProcessSubscription.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (
                disposing
                &&
                (this.components is object)
            )
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(13, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(111, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Probíha operace...";
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(261, 48);
            this.Controls.Add(this.label1);
            this.Name = "InProgressForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Text = "PC DOKTOR";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
