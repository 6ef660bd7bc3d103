/*
 * Runs a caller's function on a background task while this form is shown modally, then hands the
 * function's result back once the dialog closes. InvokeFunctionBase creates the task and starts it
 * from the form's Load event. A continuation posts Close to the UI thread when the task finishes,
 * and progress messages are posted to the UI thread and passed to the overridable
 * ProcessProgressMessage. The cancellation source in Canceller supplies the task's token and is
 * also used by AbortAndClose, so a derived form can end the dialog early.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.AsyncForms
{
    /// <summary>
    /// Base form for long actions, which can be canceled.
    /// </summary>
    public class CancellableForm : Common.FormBase
    {
        private IContainer components;

        /// <summary>
        /// The constructor is protected - the class is intended for deriving only.
        /// </summary>
        protected CancellableForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Caller can Cancel() this (perhaps after clicking Cancel button).
        /// </summary>
        protected virtual CancellationTokenSource Canceller { get; set; }

        /// <summary>
        /// This will close the wait form but will not wait for process to stop.
        /// </summary>
        protected void AbortAndClose()
        {
            // Without a source there is no token to signal, so the call fails rather than just
            // closing the dialog.
            if (Canceller == null)
            {
                throw new InvalidOperationException("Cannot abort when canceller is null");
            }

            // Signals the token first, so that when Close ends ShowDialog, InvokeFunctionBase sees
            // IsCancellationRequested and throws UserCancelledException. The running function
            // keeps going until it checks the token itself.
            Canceller.Cancel();
            Close();
        }

        /// <summary>
        /// Overridable method to processes the progress message.
        /// </summary>
        /// <param name="e">Progress message event args.</param>
        protected virtual void ProcessProgressMessage(Common.ProgressMessageEventArgs e)
        {
        }

        /// <summary>
        /// Invoke the function with long computation (lambda method), show in the modal window if
        /// active window is needed, and then returns the result of the function.
        /// </summary>
        /// <typeparam name="TResult">Result type of the function.</typeparam>
        /// <param name="dlgOwner">Value of type IWin32Window or null if Form is not available</param>
        /// <param name="function">The function to execute in separated task.</param>
        /// <param name="progressProvider">If not null, it provides the progress messages,
        /// which will be shown in the progress form.</param>
        /// <returns>The result of the <paramref name="function"/> action.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="function"/> is null.</exception>
        protected virtual TResult InvokeFunctionBase<TResult>(IWin32Window dlgOwner, Func<TResult> function,
            Common.IProgressProvider progressProvider)
        {
            // Checked before any form state changes, so a null function leaves no Load handler or
            // continuation attached.
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }

            // Read once into a local, so the same source supplies the task's token and is checked
            // after the dialog closes. With no source the task gets CancellationToken.None and the
            // later cancel check is skipped.
            CancellationTokenSource cts = this.Canceller;
            // The token given here only stops a task that has not started yet; once running, the
            // function must observe the token itself. LongRunning hints that a dedicated thread
            // suits this work.
            Task<TResult> task = new Task<TResult>(function, cts != null ? cts.Token : CancellationToken.None, TaskCreationOptions.LongRunning);

            // Set action to be executed when the form is loaded.
            this.Load += (s, e) => { task.Start(); };

            // We need this context to close this form predictably when action task is completed (disposed).
            WindowsFormsSynchronizationContext syncContext = new System.Windows.Forms.WindowsFormsSynchronizationContext();

            // This action to close the form after the task is completed
            task.ContinueWith(e => { syncContext.Post(S => { this.Close(); }, null); });

            // Handler for the progress messages
            Common.ProgressMessageEventHandler progressHandler = delegate(object sender, Common.ProgressMessageEventArgs e)
            {
                // Providers may raise the event on the worker thread, so the handler only posts,
                // and ProcessProgressMessage runs on the UI thread.
                syncContext.Post(S => { this.ProcessProgressMessage(e); }, null);
            };

            // Register handler for the progress messages
            if (progressProvider != null)
            {
                progressProvider.ProgressMessage += progressHandler;
            }

            // Show the form
            if (dlgOwner == null)
            {
                // With no owner the dialog gets a taskbar button and is centered on the screen
                // instead of the designer's CenterParent.
                this.ShowInTaskbar = true;
                this.StartPosition = FormStartPosition.CenterScreen;
            }

            var cur = Cursor.Current;
            // Blocks here while pumping messages: Load starts the task, and the continuation's
            // posted Close ends the dialog whether the task succeeded, failed or was canceled.
            // Because the task starts only in Load, that Close cannot arrive before the dialog is
            // shown.
            this.ShowDialog(dlgOwner);
            Cursor.Current = cur;

            // Unregister handler for the progress messages
            if (progressProvider != null)
            {
                progressProvider.ProgressMessage -= progressHandler;
            }

            // Possible exceptions during the task processing are rethrown again
            // and the caller gets the exception.
            if (cts != null && cts.IsCancellationRequested)
            {
                // Checked before the result, so an abort wins even if the task also completed or
                // failed; the caller gets UserCancelledException and this method does not wait for
                // the task.
                throw new Exceptions.UserCancelledException();
            }

            // Blocks until the task finishes; if the function threw, this rethrows it wrapped in
            // an AggregateException.
            return task.Result;
        }

        /// <summary>
        /// Invoke the action with long computation (lambda method), show the form in the modal window, and then wait
        /// for the method to finish.
        /// </summary>
        /// <param name="dlgOwner">Value of type IWin32Window or null if Form is not available</param>
        /// <param name="action">The action to execute in separated task.</param>
        /// <param name="progressProvider">If not null, it provides the progress messages,
        /// which will be shown in the progress form.</param>
        protected void InvokeActionBase(IWin32Window dlgOwner, Action action, Common.IProgressProvider progressProvider)
        {
            // Checked here too, since otherwise the wrapper lambda would fail only later, on the
            // worker thread.
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Just simulate the action by function which return 0...
            this.InvokeFunctionBase<int>(dlgOwner, () => { action(); return 0; }, progressProvider);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes this class's own designer container, then lets the base form release its
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CancellableForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(324, 121);
            this.Name = "CancellableForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CancellableForm";
            this.ResumeLayout(false);

        }
    }
}
