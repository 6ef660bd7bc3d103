/*
 * Shows a modal dialog with a message, a working picture and an Abort button while a caller's
 * function or action runs on a background task. InvokeFunction and InvokeAction are the entry
 * points. For each call, CreateForm builds a fresh form with the message, caption and cancellation
 * source, the base class runs the work and shows the dialog, and a using block disposes the form
 * afterwards. Progress messages replace the label text. The Abort button cancels through the base
 * class and is enabled only when a cancellation source was given.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using VALVIVEX.Tools.UI.Common;

namespace VALVIVEX.Tools.UI.AsyncForms
{
    /// <summary>
    /// Modal wait form with Cancel button, but without progress.
    /// </summary>
    public class CancellableWaitForm : CancellableForm
    {
        private IContainer components;
        private Panel pnlBottom;
        private Button btnAbort;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblMessage;

        /// <summary>
        /// The class is used via two functions: <see cref="InvokeFunction"/> and <see cref="InvokeAction"/>.
        /// It is not allowed to use ordinary public constructor.
        /// </summary>
        protected CancellableWaitForm()
        {
            InitializeComponent();
        }

        private void btnAbort_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // Cancels the token and closes the dialog, which makes InvokeFunction throw
                // UserCancelledException to its caller.
                this.AbortAndClose();
            }
            catch (Exception ex)
            {
                // A failure to abort is shown to the user instead of escaping the click handler.
                BaseFormTemplate<FakeGuiParams>.ShowError(this, ex);
            }
            // Resets to the default cursor, not to whatever cursor was shown before the click.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Cancellation token to use to abort the running task/function.
        /// Enables the Cancel button.
        /// </summary>
        protected override CancellationTokenSource Canceller
        {
            get
            {
                return base.Canceller;
            }
            set
            {
                // The base property holds the source; this setter only adds the button state. For
                // example, null leaves Abort disabled, and the dialog then closes only when the
                // task ends.
                base.Canceller = value;
                btnAbort.Enabled = value != null;
            }
        }

        /// <summary>
        /// Processes the progress message.
        /// Updates the message in the form, if the message is not empty.
        /// </summary>
        /// <param name="e">Progress message event args.</param>
        protected override void ProcessProgressMessage(Common.ProgressMessageEventArgs e)
        {
            // Called on the UI thread by the base class. A null or empty message keeps the current
            // text, so a provider can report progress without changing what is shown.
            if (!string.IsNullOrEmpty(e.Message))
            {
                this.Message = e.Message;
            }
        }


        /// <summary>
        /// The message to show on this modal dialog.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Message
        {
            get
            {
                // Backed directly by the label, so there is no separate field to keep in sync. The
                // attributes keep the designer from listing or serializing this property.
                return lblMessage.Text;
            }
            set
            {
                lblMessage.Text = value;
            }
        }


        /// <summary>
        /// Private factory, so forms are created only by the two static entry points. The
        /// initializer runs after the constructor has built the controls, so setting the button
        /// text and Canceller reaches existing controls. btnAbort = { Text = ... } sets a property
        /// on that button rather than replacing it. A null or empty message or caption falls back
        /// to the resource strings.
        /// </summary>
        private static CancellableWaitForm CreateForm(string message, string caption, CancellationTokenSource canceller)
        {
            return new CancellableWaitForm()
            {
                Message = string.IsNullOrEmpty(message) ? Properties.Resources.PLEASE_WAIT_FOR_ACTION_TO_FINISH : message,
                Text = string.IsNullOrEmpty(caption) ? Properties.Resources.PLEASE_WAIT_ : caption,
                btnAbort = { Text = Properties.Resources.ABORT_BUTTON_TEXT },
                Canceller = canceller,
            };
        }


        /// <summary>
        /// Invoke the function with long computation (lambda method), show the modal form, and then returns the result of
        /// the function.
        /// </summary>
        /// <typeparam name="TResult">Result type of the function.</typeparam>
        /// <param name="dlgOwner">Value of type IWin32Window or null if Form is not available</param>
        /// <param name="function">The function to execute in separated task.</param>
        /// <param name="initialMessage">Message displayed to the user. Tip: you can update this message with
        /// the progress messages of <paramref name="progressProvider"/>.</param>
        /// <param name="caption">Window title of the wait form.</param>
        /// <param name="canceller">To enable the Cancel button.</param>
        /// <param name="progressProvider">If not null, it provides the progress messages,
        /// which will be shown in the progress form.</param>
        /// <returns>The result of the <paramref name="function"/> function.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="function"/> is null.</exception>
        public static TResult InvokeFunction<TResult>(IWin32Window dlgOwner, Func<TResult> function,
            string initialMessage = null, string caption = null, CancellationTokenSource canceller = null,
            Common.IProgressProvider progressProvider = null)
        {
            // Validated before a form is created, so a null function never creates a window.
            if (function == null)
            {
                throw new ArgumentNullException("function");
            }

            // ShowDialog does not dispose the form, so the using block does. It also runs when the
            // base method throws UserCancelledException or the task's exception.
            using (var form = CreateForm(initialMessage, caption, canceller))
            {
                return form.InvokeFunctionBase<TResult>(dlgOwner, function, progressProvider);
            }
        }


        /// <summary>
        /// Invoke the action with long computation (lambda method), show the modal form, and then wait
        /// for the function to finish.
        /// </summary>
        /// <param name="dlgOwner">Value of type IWin32Window or null if Form is not available</param>
        /// <param name="action">The action to execute in separated task.</param>
        /// <param name="initialMessage">Message displayed to the user. Tip: you can update this message with
        /// the progress messages of <paramref name="progressProvider"/>.</param>
        /// <param name="caption">Window title of the wait form.</param>
        /// <param name="canceller">To enable the Cancel button.</param>
        /// <param name="progressProvider">If not null, it provides the progress messages,
        /// which will be shown in the progress form.</param>
        public static void InvokeAction(IWin32Window dlgOwner, Action action, string initialMessage = null,
            string caption = null, CancellationTokenSource canceller = null,
            Common.IProgressProvider progressProvider = null)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            // Same lifecycle as InvokeFunction; the base class runs the action wrapped as a
            // function returning 0.
            using (var form = CreateForm(initialMessage, caption, canceller))
            {
                form.InvokeActionBase(dlgOwner, action, progressProvider);
            }
        }



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Releases only this class's container; the base Dispose handles the rest of the
            // chain.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is off and the border is a tool window, so the title bar shows no close
        /// button. The message label is anchored on all sides with AutoEllipsis, so long text is
        /// cut with an ellipsis instead of growing the form. CreateForm replaces the designer texts
        /// of the button, label and caption.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlBottom = new System.Windows.Forms.Panel();
            this.btnAbort = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblMessage = new System.Windows.Forms.Label();
            this.pnlBottom.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBottom.Controls.Add(this.btnAbort);
            this.pnlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBottom.Location = new System.Drawing.Point(0, 70);
            this.pnlBottom.Name = "pnlBottom";
            this.pnlBottom.Size = new System.Drawing.Size(324, 51);
            this.pnlBottom.TabIndex = 1;
            // 
            // btnAbort
            // 
            this.btnAbort.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnAbort.Location = new System.Drawing.Point(117, 11);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(90, 28);
            this.btnAbort.TabIndex = 0;
            this.btnAbort.TabStop = false;
            this.btnAbort.Text = "&Abort";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::VALVIVEX.Tools.UI.Properties.Resources.Working48x48;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // lblMessage
            // 
            this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblMessage.AutoEllipsis = true;
            this.lblMessage.Location = new System.Drawing.Point(72, 12);
            this.lblMessage.Margin = new System.Windows.Forms.Padding(9, 0, 3, 0);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(240, 48);
            this.lblMessage.TabIndex = 0;
            this.lblMessage.Text = "Please wait for the action to finish";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CancellableWaitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(324, 121);
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pnlBottom);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CancellableWaitForm";
            this.Text = "Please wait...";
            this.pnlBottom.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
