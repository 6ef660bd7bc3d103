/*
 * The critical-error dialog. It shows what happened (the header and the error details of the
 * descriptor), lets the user fill in name, e-mail and the steps that led to the error, and sends
 * the report as the descriptor's data set to the error web service at the given URL
 * (ExceptionService.SaveException). While the report is being sent, ErrorSendingForm is shown; its
 * Cancel aborts the call. The dialog closes with OK once the service has received the report.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.CriticalError
{
    internal class CriticalErrorForm : Form
    {
        private readonly string _url;

        public CriticalErrorForm(Exception exception, StackTrace sourceStack, string url)
        {
            if (string.IsNullOrEmpty(url))
                throw new ArgumentNullException(nameof(url));
            _url = url;
            Descriptor = new CriticalErrorDescriptor(exception, sourceStack);
            InitializeComponent();
            this.Text = Resources.ERROR;
            this.HeaderText = Resources.CRITICAL_ERROR_OCCURRED;
        }

        public CriticalErrorDescriptor Descriptor { get; }

        public string HeaderText
        {
            get => lblHeader.Text;
            set => lblHeader.Text = value;
        }

        /// <summary>
        /// The text the web service answered to the last report sent, null until one is sent.
        /// </summary>
        public string ServiceResponse { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            txtName.Text = Descriptor.Name;
            txtEmail.Text = Descriptor.Email;
            txtSteps.Text = Descriptor.StepsToReplicate;
            txtDetails.Text = (string.IsNullOrEmpty(Descriptor.Comment) ? "" : Descriptor.Comment + "\r\n\r\n") + Descriptor.ExceptionData;
            txtName.Select();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            Descriptor.Name = txtName.Text.Trim();
            Descriptor.Email = txtEmail.Text.Trim();
            Descriptor.StepsToReplicate = txtSteps.Text.Trim();

            if (Send())
            {
                MessageBox.Show(this, Resources.ERROR_REPORT_SENT, Resources.INFORMATION, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// Sends the report on a worker thread while the sending window is shown. Returns true when
        /// the service took it, false when the user cancelled or the call failed (the error is shown).
        /// </summary>
        internal bool Send()
        {
            var data = Descriptor.CreateDataSet();
            Exception error = null;
            bool finished = false;
            using (var service = new ExceptionService(_url))
            using (var sending = new ErrorSendingForm())
            {
                sending.Shown += (s, e) =>
                {
                    var worker = new Thread(() =>
                    {
                        try
                        {
                            ServiceResponse = service.SaveException(data);
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                        finished = true;
                        try
                        {
                            sending.SafeClose();
                        }
                        catch (Exception ex) when (ex is ObjectDisposedException || ex is InvalidOperationException)
                        {
                            // The user has already closed the sending window.
                        }
                    }) { IsBackground = true, Name = "SendErrorReport" };
                    worker.Start();
                };
                sending.ShowDialog(this.Visible ? this : null);
                if (!finished)
                {
                    service.Abort();
                    return false;
                }
            }
            if (error != null)
            {
                Trace.WriteLine(error.ToString());
                MessageBox.Show(this, string.Format(Resources.ERROR_REPORT_NOT_SENT_0, error.Message), Resources.ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private void InitializeComponent()
        {
            this.lblHeader = new Label();
            this.lblName = new Label();
            this.txtName = new TextBox();
            this.lblEmail = new Label();
            this.txtEmail = new TextBox();
            this.lblSteps = new Label();
            this.txtSteps = new TextBox();
            this.lblDetails = new Label();
            this.txtDetails = new TextBox();
            this.btnSend = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            //
            // lblHeader
            //
            this.lblHeader.Font = new Font(this.Font.FontFamily, 11F, FontStyle.Bold);
            this.lblHeader.ForeColor = Color.FromArgb(191, 15, 23);
            this.lblHeader.Location = new Point(12, 9);
            this.lblHeader.Size = new Size(576, 40);
            this.lblHeader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblHeader.Name = "lblHeader";
            //
            // lblName, txtName
            //
            this.lblName.Location = new Point(12, 56);
            this.lblName.Size = new Size(120, 20);
            this.lblName.Text = "&Jméno:";
            this.lblName.Name = "lblName";
            this.txtName.Location = new Point(140, 53);
            this.txtName.Size = new Size(448, 20);
            this.txtName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtName.Name = "txtName";
            this.txtName.TabIndex = 1;
            //
            // lblEmail, txtEmail
            //
            this.lblEmail.Location = new Point(12, 84);
            this.lblEmail.Size = new Size(120, 20);
            this.lblEmail.Text = "&E-mail:";
            this.lblEmail.Name = "lblEmail";
            this.txtEmail.Location = new Point(140, 81);
            this.txtEmail.Size = new Size(448, 20);
            this.txtEmail.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.TabIndex = 2;
            //
            // lblSteps, txtSteps
            //
            this.lblSteps.Location = new Point(12, 112);
            this.lblSteps.Size = new Size(576, 20);
            this.lblSteps.Text = "&Popište, co jste dělali, když chyba nastala:";
            this.lblSteps.Name = "lblSteps";
            this.txtSteps.Location = new Point(12, 134);
            this.txtSteps.Size = new Size(576, 80);
            this.txtSteps.Multiline = true;
            this.txtSteps.ScrollBars = ScrollBars.Vertical;
            this.txtSteps.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSteps.Name = "txtSteps";
            this.txtSteps.TabIndex = 3;
            //
            // lblDetails, txtDetails
            //
            this.lblDetails.Location = new Point(12, 222);
            this.lblDetails.Size = new Size(576, 20);
            this.lblDetails.Text = "Podrobnosti o chybě:";
            this.lblDetails.Name = "lblDetails";
            this.txtDetails.Location = new Point(12, 244);
            this.txtDetails.Size = new Size(576, 150);
            this.txtDetails.Multiline = true;
            this.txtDetails.ReadOnly = true;
            this.txtDetails.ScrollBars = ScrollBars.Both;
            this.txtDetails.WordWrap = false;
            this.txtDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.TabIndex = 4;
            //
            // btnSend, btnClose
            //
            this.btnSend.Location = new Point(352, 404);
            this.btnSend.Size = new Size(115, 28);
            this.btnSend.Text = "&Odeslat";
            this.btnSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSend.Name = "btnSend";
            this.btnSend.TabIndex = 5;
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            this.btnClose.Location = new Point(473, 404);
            this.btnClose.Size = new Size(115, 28);
            this.btnClose.Text = "&Zavřít";
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.TabIndex = 6;
            //
            // CriticalErrorForm
            //
            this.AcceptButton = this.btnSend;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(600, 444);
            this.Controls.AddRange(new Control[] { lblHeader, lblName, txtName, lblEmail, txtEmail, lblSteps, txtSteps, lblDetails, txtDetails, btnSend, btnClose });
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.MinimumSize = new Size(480, 400);
            this.Name = "CriticalErrorForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label lblHeader;
        private Label lblName;
        private TextBox txtName;
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblSteps;
        private TextBox txtSteps;
        private Label lblDetails;
        private TextBox txtDetails;
        private Button btnSend;
        private Button btnClose;
    }
}
