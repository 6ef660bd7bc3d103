/*
 * Shows a text message in a dialog with an OK button, a copy-to-clipboard icon, a copy menu item,
 * Ctrl+C/Ctrl+Insert copying and an optional countdown that closes the dialog. The static helpers
 * create the form, set the label text and caption, make a button visible and call ShowDialog,
 * either on the caller's thread or on a new STA thread. For a countdown they set AutoHideTime and
 * enable the one-second timer, whose tick handler counts down, rewrites the button caption and
 * closes the form at zero.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
    internal class InformationMessageBox : InformationMessageBoxBase
    {
        /// <summary>
        /// Owns the timer and the tooltip, so disposing it in Dispose releases both.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblMessage;
        protected System.Windows.Forms.Button btn;
        public System.Windows.Forms.Timer tmr;
        private System.Windows.Forms.PictureBox imgCopyToClipboard;

        /// <summary>
        /// The designer does not serialize this property; the text lives only in lblMessage.Text.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string InformationText
        {
            get => lblMessage.Text;
            set => lblMessage.Text = value;
        }

        /// <summary>
        /// Seconds left before auto-close; -1 means no countdown. The tick handler closes the form
        /// only when the value reaches exactly zero. For example, 3 shows "OK (2)", "OK (1)" and
        /// "OK (0)", then closes on the third tick.
        /// </summary>
        public int AutoHideTime { get; set; } = -1;

        public InformationMessageBox()
        {
            InitializeComponent();

            // Created with components so the tooltip is disposed together with the form.
            ToolTip toolTip = new ToolTip(components)
            {
                ToolTipIcon = ToolTipIcon.Info,
                IsBalloon = true,
                ShowAlways = true,
                ToolTipTitle = "Zkopírovat text do schránky."
            };
            toolTip.SetToolTip(this.imgCopyToClipboard, "Kliknutím na ikonku zkopírujete text do schránky.");
        }

        /// <summary>
        /// The dialog is built and shown on a new STA thread, because WinForms dialogs need a
        /// single-threaded apartment. An autoHideTime of 0 or less starts no countdown.
        /// </summary>
        public static new DialogResult Show(IWin32Window owner, string informationText, string caption, int autoHideTime = 0)
        {
            DialogResult result = DialogResult.None;
            Thread t = new Thread(new ThreadStart(() =>
            {
                using (InformationMessageBox informationMessageBox = new InformationMessageBox())
                {
                    informationMessageBox.InformationText = informationText;
                    informationMessageBox.Text = caption;
                    informationMessageBox.btn.Visible = true;
                    if (autoHideTime > 0)
                    {
                        informationMessageBox.AutoHideTime = autoHideTime;
                        informationMessageBox.btn.Text = $"&OK ({autoHideTime})";
                        informationMessageBox.btn.Refresh();
                        informationMessageBox.tmr.Enabled = true;
                    }
                    result = informationMessageBox.ShowDialog(owner);
                }
            }));
            // The apartment state must be set before Start; setting it after Start throws.
            t.SetApartmentState(ApartmentState.STA);
            t.Start();

            return result;
        }

        /// <summary>
        /// Blocks the caller with Join until the dialog closes, shows the dialog without an owner
        /// and always returns OK.
        /// </summary>
        public static DialogResult ShowModalOnThread(IWin32Window owner, string informationText, string caption)
        {
            var t1 = new Thread(new ThreadStart(() =>
            {
                using (InformationMessageBox informationMessageBox = new InformationMessageBox())
                {
                    informationMessageBox.InformationText = informationText;
                    informationMessageBox.Text = caption;
                    informationMessageBox.btnOK.Visible = true;
                    informationMessageBox.ShowDialog();
                }
            }));
            t1.SetApartmentState(ApartmentState.STA);
            t1.Start();
            t1.Join();

            return DialogResult.OK;
        }

        /// <summary>
        /// Runs on the caller's thread and returns the real dialog result; the form is disposed
        /// once ShowDialog returns.
        /// </summary>
        public static DialogResult ShowModal(IWin32Window owner, string informationText, string caption)
        {
            using (InformationMessageBox informationMessageBox = new InformationMessageBox())
            {
                informationMessageBox.InformationText = informationText;
                informationMessageBox.Text = caption;
                informationMessageBox.btnOK.Visible = true;
                return informationMessageBox.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Waits for the dialog thread only when a countdown is set, and at most autoHideTime
        /// seconds (5 gives 5000 ms). Otherwise it returns right after Start.
        /// </summary>
        public static void ShowModalTimer(IWin32Window owner, string informationText, string caption, int autoHideTime = 0)
        {
            Thread t = new Thread(new ThreadStart(() =>
            {
                using (InformationMessageBox informationMessageBox = new InformationMessageBox())
                {
                    informationMessageBox.InformationText = informationText;
                    informationMessageBox.Text = caption;
                    informationMessageBox.btn.Visible = true;
                    if (autoHideTime > 0)
                    {
                        informationMessageBox.AutoHideTime = autoHideTime;
                        informationMessageBox.btn.Text = $"&OK ({autoHideTime})";
                        informationMessageBox.btn.Refresh();
                        informationMessageBox.tmr.Enabled = true;
                    }
                    informationMessageBox.ShowDialog(owner);
                }
            }));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            if (autoHideTime > 0)
            {
                t.Join(autoHideTime * 1000);
            }
        }

        /// <summary>
        /// Logs all three arguments, trace included, then uses the thread-blocking variant, so the
        /// result is always OK.
        /// </summary>
        public static DialogResult ShowModal(IWin32Window owner, string informationText, string caption, string trace)
        {
            Logger.Method(new LoggerParams("informationText", informationText), new LoggerParams("caption", caption), new LoggerParams("trace", trace));

            return ShowModalOnThread(owner, informationText, caption);
        }

        protected override void OnClick_kopirovatZdeleniToolStripMenuItem(object sender, EventArgs e)
        {
            Clipboard.SetText(lblMessage.Text);
        }

        private void OnKeyDown_InformationMessageBox(object sender, KeyEventArgs e)
        {
            // Ctrl+C and Ctrl+Insert both copy the message text.
            if (e.KeyData == (Keys.Control | Keys.C) || e.KeyData == (Keys.Insert | Keys.Control))
            {
                Clipboard.SetText(lblMessage.Text);
            }
        }

        /// <summary>
        /// A WinForms timer raises Tick on the form's own thread, so Close can be called here
        /// directly.
        /// </summary>
        private void OnTick_tmr(object sender, EventArgs e)
        {
            AutoHideTime -= 1;
            btn.Text = $"OK ({AutoHideTime})";
            btn.Refresh();
            if (AutoHideTime == 0)
            {
                Close();
            }
        }

        private void OnClick_pictureBox2(object sender, EventArgs e)
        {
            // Clipboard.SetText needs an STA thread; Invoke runs it on the form's thread.
            Invoke(new Action(() =>
            {
                Clipboard.SetText(lblMessage.Text);
            }));
        }

        /// <summary>
        /// Disposes the timer and tooltip through components before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds the label to the image panel, and the button and copy icon to the button panel,
        /// then brings them to the front with SetChildIndex 0. It also sets the timer to 1000 ms
        /// and wires the Tick, icon Click and KeyDown handlers.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblMessage = new System.Windows.Forms.Label();
            btn = new System.Windows.Forms.Button();
            tmr = new System.Windows.Forms.Timer(components);
            imgCopyToClipboard = new PictureBox();
            pnlContent.SuspendLayout();
            pnlBatchSettings.SuspendLayout();
            pnlImageMessage.SuspendLayout();
            pnlButtons.SuspendLayout();
            ((ISupportInitialize)(pictureBox1)).BeginInit();
            ((ISupportInitialize)(imgCopyToClipboard)).BeginInit();
            this.SuspendLayout();

            // 
            // pnlContent
            // 
            pnlContent.Size = new System.Drawing.Size(360, 105);


            // 
            // pnlBatchSettings
            // 
            pnlBatchSettings.Size = new System.Drawing.Size(360, 105);
            // 
            // pnlImageMessage
            // 
            pnlImageMessage.Controls.Add(this.lblMessage);
            pnlImageMessage.Size = new System.Drawing.Size(332, 93);
            pnlImageMessage.Controls.SetChildIndex(this.pictureBox1, 0);
            pnlImageMessage.Controls.SetChildIndex(this.lblMessage, 0);
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(imgCopyToClipboard);
            pnlButtons.Controls.Add(btn);
            pnlButtons.Size = new System.Drawing.Size(360, 44);
            pnlButtons.Controls.SetChildIndex(this.btnOK, 0);
            pnlButtons.Controls.SetChildIndex(this.btn, 0);
            pnlButtons.Controls.SetChildIndex(this.imgCopyToClipboard, 0);
            // 
            // btnOK
            // 
            btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(687, 10);
            // 
            // lblMessage
            // 
            lblMessage.AutoEllipsis = true;
            lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            lblMessage.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            lblMessage.Location = new System.Drawing.Point(44, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(288, 93);
            lblMessage.TabIndex = 6;
            // 
            // btn
            // 
            btn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btn.DialogResult = System.Windows.Forms.DialogResult.OK;
            btn.ForeColor = System.Drawing.Color.FromArgb(0, 64, 160);
            btn.Location = new System.Drawing.Point(241, 10);
            btn.Margin = new System.Windows.Forms.Padding(2);
            btn.Name = "btn";
            btn.Size = new System.Drawing.Size(112, 24);
            btn.TabIndex = 1;
            btn.Text = "&OK";
            btn.UseVisualStyleBackColor = true;
            // 
            // tmr
            // 
            tmr.Interval = 1000;
            tmr.Tick += new System.EventHandler(this.OnTick_tmr);
            // 
            // imgCopyToClipboard
            // 
            imgCopyToClipboard.Image = Properties.Resources.copy;

            imgCopyToClipboard.Location = new System.Drawing.Point(17, 5);
            imgCopyToClipboard.Name = "imgCopyToClipboard";
            imgCopyToClipboard.Size = new System.Drawing.Size(34, 33);
            imgCopyToClipboard.TabIndex = 2;
            imgCopyToClipboard.TabStop = false;
            imgCopyToClipboard.Click += new EventHandler(this.OnClick_pictureBox2);

            // 
            // InformationMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;

            ClientSize = new System.Drawing.Size(384, 161);
            this.MinimumSize = new System.Drawing.Size(400, 200);
            
            this.Name = "InformationMessageBox";
            this.Text = "InformationMessageBox";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown_InformationMessageBox);
            this.Controls.SetChildIndex(this.pnlButtons, 0);
            this.Controls.SetChildIndex(this.pnlContent, 0);

            pnlContent.ResumeLayout(false);
            pnlBatchSettings.ResumeLayout(false);
            pnlImageMessage.ResumeLayout(false);
            pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(imgCopyToClipboard)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
