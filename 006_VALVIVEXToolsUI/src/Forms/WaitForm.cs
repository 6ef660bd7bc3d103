/*
 * Shows a modal wait dialog with an image, a bold caption, a detail line and an optional cancel
 * button, and wraps it in a factory that owns the form and a cancellation token source. Worker
 * threads update the texts or close the dialog through methods that marshal onto the form's UI
 * thread. The factory creates the form only after ShowWaitForm is set true. ShowDialog then blocks
 * until the dialog closes, and a Cancel result, from the button or from Close, cancels the token
 * source.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.Forms
{
    public class WaitForm : Form
    {
        private const int CP_NOCLOSE_BUTTON = 0x200;

        private System.ComponentModel.IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private PictureBox imgWait;
        private Label lblCaption;
        private Label lblDetail;
        private Button btnCancel;

        public WaitForm()
        {
            InitializeComponent();
            SetAutoSizeMode(AutoSizeMode.GrowAndShrink);
        }

        public new void Dispose()
        {
            base.Dispose();
        }

        protected override CreateParams CreateParams
        {            
            get
            {
                var cp = base.CreateParams;
                cp.ClassStyle = cp.ClassStyle | CP_NOCLOSE_BUTTON;  // Disable CLOSE button   
                return cp;                 
            }
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
        }

        public void SetWindowCaption(string caption)
        {
            // Invoke is synchronous, so a background caller waits until the UI thread has set the
            // text. Refresh repaints at once instead of waiting for the next paint message.
            if (InvokeRequired)
            {
                Invoke(new System.Action(() => { Text = caption; Refresh(); }));
            }
            else
            {
                Text = caption;
                Refresh();
            }
        }

        public void SetCaption(string caption)
        {
            if (InvokeRequired)
            {
                Invoke(new System.Action(() => { lblCaption.Text = caption; Refresh(); }));
            }
            else
            {
                lblCaption.Text = caption;
                Refresh();
            }
        }

        public void SetDetail(string detail)
        {
            if (InvokeRequired)
            {
                Invoke(new System.Action(() => { lblDetail.Text = detail; Refresh(); }));
            }
            else
            {
                lblDetail.Text = detail;
                Refresh();
            }
        }

        /// <summary>
        /// Sets visibility directly without Invoke; the factory calls it before the dialog is
        /// shown.
        /// </summary>
        public void SetButtonVisible(bool visible)
        {
            btnCancel.Visible = visible;
        }

        /// <summary>
        /// Disabling the button stops a second click. The factory's ShowDialog turns the Cancel
        /// result into token cancellation.
        /// </summary>
        void OnClick_btnCancel(object sender, EventArgs e)
        {            
            btnCancel.Enabled = false;
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WaitForm));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.imgWait = new System.Windows.Forms.PictureBox();
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblDetail = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgWait)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 171F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add((System.Windows.Forms.Control)this.imgWait, 0, 1);
            this.tableLayoutPanel1.Controls.Add((System.Windows.Forms.Control)this.lblCaption, 1, 1);
            this.tableLayoutPanel1.Controls.Add((System.Windows.Forms.Control)this.lblDetail, 1, 2);
            this.tableLayoutPanel1.Controls.Add((System.Windows.Forms.Control)this.btnCancel, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 5;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 8F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(602, 212);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // imgWait
            // 
            this.imgWait.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imgWait.Image = Resources.wait;
            this.imgWait.Location = new System.Drawing.Point(3, 11);
            this.imgWait.Name = "imgWait";
            this.tableLayoutPanel1.SetRowSpan((System.Windows.Forms.Control)this.imgWait, 3);
            this.imgWait.Size = new System.Drawing.Size(165, 190);
            this.imgWait.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.imgWait.TabIndex = 0;
            this.imgWait.TabStop = false;
            this.imgWait.WaitOnLoad = true;
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCaption.Location = new System.Drawing.Point(175, 12);
            this.lblCaption.Margin = new System.Windows.Forms.Padding(4);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Padding = new System.Windows.Forms.Padding(4);
            this.lblCaption.Size = new System.Drawing.Size(423, 70);
            this.lblCaption.TabIndex = 1;
            this.lblCaption.Text = "Vyčkejte chvilku prosím ...";
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // lblDetail
            // 
            this.lblDetail.AutoSize = true;
            this.lblDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDetail.Location = new System.Drawing.Point(175, 90);
            this.lblDetail.Margin = new System.Windows.Forms.Padding(4);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.Padding = new System.Windows.Forms.Padding(4);
            this.lblDetail.Size = new System.Drawing.Size(423, 70);
            this.lblDetail.TabIndex = 2;
            this.lblDetail.Text = "...";
            this.lblDetail.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnCancel.Location = new System.Drawing.Point(450, 167);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 3, 8, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(144, 34);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Ukončit";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.OnClick_btnCancel);
            // 
            // WaitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(602, 212);
            this.Controls.Add((System.Windows.Forms.Control)this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "WaitForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Čekejte prosím...";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgWait)).EndInit();
            this.ResumeLayout(false);

        }
    }

    [Description("Třída zapouzdřující přístup k WaitFormu podle nastavení.")]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class WaitFormFactory : IDisposable, valvivex.lib.IWaitFormFactory
    {
        /// <summary>
        /// Null while the wait form is switched off.
        /// </summary>
        private WaitForm waitForm { get; set; }

        /// <summary>
        /// Null assignments are ignored and the current source is kept, so ShowDialog overloads
        /// that pass null reuse the previous source.
        /// </summary>
        public System.Threading.CancellationTokenSource tokenSource 
        { 
            get { return _token; } 
            set { if (value != null) { _token = value; } } 
        }

        public bool ShowWaitForm
        {
            get { return waitForm != null; }
            set
            {
                // Switching on creates a form only if none exists. Switching off disposes and
                // drops it, so switching back on yields a fresh form.
                if (value && waitForm == null)
                {
                    waitForm = new WaitForm();
                }
                if (!value && waitForm != null)
                {
                    waitForm.Dispose();
                    waitForm = null;
                }
            }
        }

        /// <summary>
        /// True when no form exists, and also while the form is being disposed or after it has been
        /// disposed.
        /// </summary>
        public bool Disposing => (waitForm?.Disposing ?? true) || (waitForm?.IsDisposed ?? true);

        public int? Delay { get; set; }

        System.Threading.CancellationTokenSource _token = new System.Threading.CancellationTokenSource();
        IWin32Window formOwner { get; set; } = new ParentWin32Window(0);                

        public WaitFormFactory() => ShowWaitForm = false;

        public void Dispose()
        {
            tokenSource = null;
            waitForm?.Dispose();
        }

        public System.Windows.Forms.DialogResult ShowDialog()
        {
            // When the form is switched off, nothing is shown and None is returned without
            // touching the token.
            if (!ShowWaitForm) return DialogResult.None;

            // A disposed form is not shown and yields 0, which is DialogResult.None. Otherwise the
            // call blocks until the dialog closes.
            var dialog = waitForm == null || waitForm.IsDisposed ? 
                         0 : (int)waitForm.ShowDialog(formOwner);

            if ((System.Windows.Forms.DialogResult)dialog == DialogResult.Cancel)
            {
                // Passing true makes Cancel throw on the first failing registered callback.
                tokenSource.Cancel(true);
            }

            return (System.Windows.Forms.DialogResult)dialog;
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Threading.CancellationTokenSource tokenSource)
        {            
            this.tokenSource = tokenSource;
            return ShowDialog();
        }

        /// <summary>
        /// The overloads all lead to the parameterless ShowDialog. They store the owner first, then
        /// set the button's visibility, then replace the token source when it is non-null.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(bool cancelButtonVisible, System.Threading.CancellationTokenSource tokenSource = null)
        {
            waitForm?.SetButtonVisible(cancelButtonVisible);
            return ShowDialog(tokenSource);            
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, 
            bool cancelButtonVisible, System.Threading.CancellationTokenSource tokenSource = null)
        {
            formOwner = owner;
            return ShowDialog(cancelButtonVisible, tokenSource);
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, 
            System.Threading.CancellationTokenSource tokenSource = null)
        {
            return  ShowDialog(owner, false, tokenSource);
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner, bool cancelButtonVisible)
        {
            formOwner = owner;
            return  ShowDialog(owner, cancelButtonVisible, null);
        }

        public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            return ShowDialog(owner, false, null);
        }

        /// <summary>
        /// Closes a running dialog and quits a task.
        /// </summary>
        public void Close(System.Windows.Forms.DialogResult dialogResult)
        {
            // From another thread the close goes through a blocking Invoke, which is skipped if
            // the form is already disposed. DialogResult is set before Close so that ShowDialog
            // returns it.
            if (waitForm != null)
            {
                if (waitForm.InvokeRequired)
                {
                    if (!waitForm.IsDisposed)
                    {
                        waitForm.Invoke(new System.Action(() => { waitForm.DialogResult = dialogResult; waitForm.Close(); }));
                    }
                }
                else
                {
                    waitForm.DialogResult = dialogResult;
                    waitForm.Close();
                }
            }

            // Cancel also cancels the token source, even when no form exists.
            if (dialogResult == System.Windows.Forms.DialogResult.Cancel)
            {                
                tokenSource.Cancel(true);                
            }
        }

        public void Caption(string caption)
        {
            waitForm?.SetWindowCaption(caption);
        }

        public void InfoCaption(string message)
        {
            waitForm?.SetCaption(message);
        }

        public void InfoDetail(string detail)
        {
            waitForm?.SetDetail(detail);
        }
    }
}
