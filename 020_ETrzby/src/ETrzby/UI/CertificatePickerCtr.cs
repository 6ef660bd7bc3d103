/*
 * A Windows Forms control that shows one bound certificate record and raises events when its three
 * buttons are pressed, leaving the picking, showing and removing to whoever handles those events.
 * Each assignment to Certificate calls RefreshControls, which rewrites the name, issuer/serial and
 * status labels and sets the status colour and font. The three visibility setters keep the button
 * column shown while any button remains. Each click handler raises its event between a wait cursor
 * and a default cursor, and shows any exception from the handlers in an error dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using ETrzby.ETrzbyServerServiceReference;
using ETrzby.Properties;

namespace ETrzby.UI
{
    [DefaultBindingProperty("Certificate")]
    internal class CertificatePickerCtr : UserControl
    {
        /// <summary>
        /// Null means no certificate is chosen, and RefreshControls then shows the empty state.
        /// </summary>
        private CertificateInfoType _certificateInfo;
        private IContainer components;
        private RoundCornerPanel pnlMain;
        private Panel pnlButtons;
        private Button btnChange;
        private Button btnInfo;
        private Button btnRemove;
        private ToolTip toolTip1;
        private Panel panel1;
        private Panel pnlCertificateInfo;
        private AutoSizeLabel labInfo;
        private AutoSizeLabel labAdvanced;
        private AutoSizeLabel labName;
        private AutoSizeLabel labPurpose;
        /// <summary>
        /// These start true to match the designer, where all three buttons are visible, so the
        /// setters' change checks begin from the real state.
        /// </summary>
        private bool _buttonSelectVisible = true;
        private bool _buttonInfoVisible = true;
        private bool _buttonRemoveVisible = true;
        public CertificatePickerCtr()
        {
            InitializeComponent();
            // This must run after InitializeComponent because it writes to the labels, and it
            // replaces the designer's placeholder texts with the real state.
            RefreshControls();
        }

        /// <summary>
        /// Komentář k použití certifikátu
        /// </summary>
        [DefaultValue(null)]
        [Bindable(true)]
        public string CertificatePurpose
        {
            get { return labPurpose.Text; }
            set
            {
                labPurpose.Text = value;
                labPurpose.Visible = !string.IsNullOrEmpty(labPurpose.Text);
            }
        }

        /// <summary>
        /// Viditelnost tlačítka pro vybrání certifikátu ze systémového úložište
        /// </summary>
        [DefaultValue(true)]
        public bool ButtonSelectVisible
        {
            get { return _buttonSelectVisible; }
            set
            {
                if (value != ButtonSelectVisible)
                {
                    _buttonSelectVisible = value;
                    btnChange.Visible = value;
                    // The column hides only when all three flags are false, so the info panel,
                    // docked Fill, can take the freed width.
                    pnlButtons.Visible = ButtonSelectVisible || ButtonInfoVisible || ButtonRemoveVisible;
                }
            }
        }

        /// <summary>
        /// Viditelnost tlačítka pro zobrazení podrobností certifikátu
        /// </summary>
        [DefaultValue(true)]
        public bool ButtonInfoVisible
        {
            get { return _buttonInfoVisible; }
            set
            {
                if (value != ButtonInfoVisible)
                {
                    _buttonInfoVisible = value;
                    btnInfo.Visible = value;
                    pnlButtons.Visible = ButtonSelectVisible || ButtonInfoVisible || ButtonRemoveVisible;
                }
            }
        }

        /// <summary>
        /// Viditelnost tlačítka pro smazání informací o vybraném certifikátu
        /// </summary>
        [DefaultValue(true)]
        public bool ButtonRemoveVisible
        {
            get { return _buttonRemoveVisible; }
            set
            {
                if (value != ButtonRemoveVisible)
                {
                    _buttonRemoveVisible = value;
                    btnRemove.Visible = value;
                    pnlButtons.Visible = ButtonSelectVisible || ButtonInfoVisible || ButtonRemoveVisible;
                }
            }
        }

        /// <summary>
        /// Certifikát
        /// </summary>
        [DefaultValue(null)]
        [Bindable(true)]
        public CertificateInfoType Certificate
        {
            get { return _certificateInfo; }
            set
            {
                // There is no change check, so assigning the same instance again still re-renders
                // the labels.
                _certificateInfo = value;
                RefreshControls();
            }
        }

        /// <summary>
        /// Událost pro zvolení nového certifikátu
        /// </summary>
        public event EventHandler SelectCertificateClick;
        /// <summary>
        /// Událost pro zobrazení detailu certifikátu
        /// </summary>
        public event EventHandler DisplayCertificateClick;
        /// <summary>
        /// Událost pro zrušení výběru certifikátu
        /// </summary>
        public event EventHandler RemoveCertificateClick;

        protected virtual void OnSelectCertificateClick(EventArgs e)
        {
            // With no subscribers nothing happens, so a click with no handler attached does
            // nothing.
            SelectCertificateClick?.Invoke(this, e);
        }

        protected virtual void OnDisplayCertificateClick(EventArgs e)
        {
            DisplayCertificateClick?.Invoke(this, e);
        }

        protected virtual void OnRemoveCertificateClick(EventArgs e)
        {
            RemoveCertificateClick?.Invoke(this, e);
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            // Exceptions from the event handlers end in an error dialog owned by this control
            // instead of leaving the click handler.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                OnSelectCertificateClick(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                BaseFormTemplate<ETrzbyGuiParams>.ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void btnInfo_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                OnDisplayCertificateClick(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                BaseFormTemplate<ETrzbyGuiParams>.ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void btnRemove_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                OnRemoveCertificateClick(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                BaseFormTemplate<ETrzbyGuiParams>.ShowError(this, ex);
            }
            Cursor.Current = Cursors.Default;
        }

        private void RefreshControls()
        {
            var certInfo = Certificate;
            if (certInfo == null)
            {
                labName.ForeColor = Color.DarkRed;
                labName.Text = Resources.NO_CERTIFICATE_SELECTED;
                labAdvanced.Text = null;
                labInfo.Text = null;
            }
            else
            {
                labName.ForeColor = Color.Black;
                // Falls back to the Subject when the friendly name is null or empty.
                labName.Text = string.IsNullOrEmpty(certInfo.FriendlyName)
                    ? certInfo.Subject
                    : certInfo.FriendlyName;
                labAdvanced.Text = $"{Resources.CERT_ISSUER_} {certInfo.Issuer}, {Resources.CERT_SERIAL_NUMBER_} {certInfo.SerialNumber}";
                // Exists is tested first, so a certificate that is both missing and keyless shows
                // only the not-found message.
                if (certInfo.Exists == false)
                {
                    labInfo.Text = Resources.CERTIFICATE_NOT_FOUND;
                    labInfo.ForeColor = Color.Red;
                    SetWarningFont(true);
                }
                else if (certInfo.HasPrivateKey == false)
                {
                    labInfo.Text = Resources.CERTIFICATE_MISSING_PRIV_KEY;
                    labInfo.ForeColor = Color.Red;
                    SetWarningFont(true);
                }
                else
                {
                    labInfo.Text = $"{Resources.CERT_NOT_AFTER_} {certInfo.NotAfter.ToShortDateString()}";
                    // Only a present certificate with a private key reaches the expiry check,
                    // which sets both the colour and the bold flag.
                    labInfo.ForeColor = GetForeColorForNotAfter( certInfo.NotAfter, out var bold );
                    SetWarningFont( bold );
                }
            }
        }

        /// <summary>
        /// Example with a warning setting of 30: expiry 10 days ahead gives a 10-day difference
        /// under 30 days, so red and not bold; expiry 2 days past gives a negative difference, so
        /// red and bold. With a setting of 0 the colour stays black, but an expired date is still
        /// bold.
        /// </summary>
        private Color GetForeColorForNotAfter(DateTime notAfter, out bool bold)
        {
            var now = DateTime.Now;
            // bold if expired
            bold = now > notAfter;
            var showWarning = ModuleSettings.CertExpirationWarningDaysBefore;
            // The setting counts whole days, turned into a TimeSpan of that many days.
            if (showWarning > 0 && notAfter - now < new TimeSpan(showWarning, 0, 0, 0))
            {
                // red if expiring within the configured number of days
                return Color.Red;
            }
            // black otherwise
            return Color.Black;
        }

        private void SetWarningFont(bool bold)
        {
            // Comparing with the current Bold state means a new font is built only when the state
            // flips.
            if (bold != labInfo.Font.Bold)
            {
                if (bold)
                {
                    // The bold font keeps the label's other style flags, and it is disposed
                    // together with the label.
                    var newFont = new Font(labInfo.Font, labInfo.Font.Style | FontStyle.Bold);
                    labInfo.Font = newFont;
                    labInfo.Disposed += (s, e) => { newFont.Dispose(); };
                }
                else
                {
                    // A null Font makes the label take its parent's font again, which drops the
                    // bold.
                    labInfo.Font = null;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip, so disposing it releases the tooltip.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controls docked to the top stack in reverse order of being added, so btnRemove and
        /// labInfo, added first, end up lowest in their panels.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip1 = new ToolTip(this.components);
            this.btnRemove = new Button();
            this.btnInfo = new Button();
            this.btnChange = new Button();
            this.pnlMain = new RoundCornerPanel();
            this.panel1 = new Panel();
            this.pnlCertificateInfo = new Panel();
            this.labInfo = new AutoSizeLabel();
            this.labAdvanced = new AutoSizeLabel();
            this.labName = new AutoSizeLabel();
            this.labPurpose = new AutoSizeLabel();
            this.pnlButtons = new Panel();
            this.pnlMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlCertificateInfo.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnRemove
            // 
            this.btnRemove.Dock = DockStyle.Top;
            this.btnRemove.Image = Resources.cert_remove;
            this.btnRemove.Location = new Point(0, 48);
            this.btnRemove.Margin = new Padding(2);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new Size(24, 24);
            this.btnRemove.TabIndex = 2;
            this.toolTip1.SetToolTip(this.btnRemove, "Odebrání certifikátu.");
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new EventHandler(this.btnRemove_Click);
            // 
            // btnInfo
            // 
            this.btnInfo.Dock = DockStyle.Top;
            this.btnInfo.Image = Resources.cert_info;
            this.btnInfo.Location = new Point(0, 24);
            this.btnInfo.Margin = new Padding(2);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new Size(24, 24);
            this.btnInfo.TabIndex = 1;
            this.toolTip1.SetToolTip(this.btnInfo, "Víc informací o zvoleném certifikátu.");
            this.btnInfo.UseVisualStyleBackColor = true;
            this.btnInfo.Click += new EventHandler(this.btnInfo_Click);
            // 
            // btnChange
            // 
            this.btnChange.Dock = DockStyle.Top;
            this.btnChange.Image = Resources.cert_select;
            this.btnChange.Location = new Point(0, 0);
            this.btnChange.Margin = new Padding(2);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new Size(24, 24);
            this.btnChange.TabIndex = 0;
            this.toolTip1.SetToolTip(this.btnChange, "Výběr certifikátu.");
            this.btnChange.UseVisualStyleBackColor = true;
            this.btnChange.Click += new EventHandler(this.btnChange_Click);
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = Color.White;
            this.pnlMain.BorderColor = Color.FromArgb(141, 197, 230);
            this.pnlMain.BorderRadius = 8;
            this.pnlMain.Controls.Add(this.panel1);
            this.pnlMain.Controls.Add(this.pnlButtons);
            this.pnlMain.Dock = DockStyle.Fill;
            this.pnlMain.Location = new Point(0, 0);
            this.pnlMain.Margin = new Padding(2);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Padding = new Padding(5);
            this.pnlMain.Size = new Size(415, 82);
            this.pnlMain.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pnlCertificateInfo);
            this.panel1.Controls.Add(this.labPurpose);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(5, 5);
            this.panel1.Margin = new Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(2);
            this.panel1.Size = new Size(378, 72);
            this.panel1.TabIndex = 0;
            // 
            // pnlCertificateInfo
            // 
            this.pnlCertificateInfo.AutoSize = true;
            this.pnlCertificateInfo.Controls.Add(this.labInfo);
            this.pnlCertificateInfo.Controls.Add(this.labAdvanced);
            this.pnlCertificateInfo.Controls.Add(this.labName);
            this.pnlCertificateInfo.Dock = DockStyle.Top;
            this.pnlCertificateInfo.Location = new Point(2, 22);
            this.pnlCertificateInfo.Name = "pnlCertificateInfo";
            this.pnlCertificateInfo.Padding = new Padding(5, 0, 0, 0);
            this.pnlCertificateInfo.Size = new Size(374, 42);
            this.pnlCertificateInfo.TabIndex = 6;
            // 
            // labInfo
            // 
            this.labInfo.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labInfo.Dock = DockStyle.Top;
            this.labInfo.Location = new Point(5, 29);
            this.labInfo.Margin = new Padding(2, 0, 2, 0);
            this.labInfo.Name = "labInfo";
            this.labInfo.Size = new Size(369, 13);
            this.labInfo.TabIndex = 2;
            this.labInfo.Text = "Neznámá platnost certifikátu";
            // 
            // labAdvanced
            // 
            this.labAdvanced.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labAdvanced.Dock = DockStyle.Top;
            this.labAdvanced.Location = new Point(5, 16);
            this.labAdvanced.Margin = new Padding(2, 0, 2, 0);
            this.labAdvanced.Name = "labAdvanced";
            this.labAdvanced.Size = new Size(369, 13);
            this.labAdvanced.TabIndex = 1;
            this.labAdvanced.Text = "Žádné další informace o certifikátu";
            // 
            // labName
            // 
            this.labName.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labName.Dock = DockStyle.Top;
            this.labName.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labName.ImageAlign = ContentAlignment.MiddleLeft;
            this.labName.Location = new Point(5, 0);
            this.labName.Margin = new Padding(2, 0, 2, 0);
            this.labName.Name = "labName";
            this.labName.Padding = new Padding(0, 0, 0, 3);
            this.labName.Size = new Size(369, 16);
            this.labName.TabIndex = 0;
            this.labName.Text = "Nezadaný certifikát";
            // 
            // labPurpose
            // 
            this.labPurpose.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.labPurpose.Dock = DockStyle.Top;
            this.labPurpose.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(238)));
            this.labPurpose.ForeColor = Color.FromArgb(0, 64, 160);
            this.labPurpose.Location = new Point(2, 2);
            this.labPurpose.Margin = new Padding(2, 0, 2, 0);
            this.labPurpose.Name = "labPurpose";
            this.labPurpose.Padding = new Padding(0, 3, 0, 4);
            this.labPurpose.Size = new Size(374, 20);
            this.labPurpose.TabIndex = 0;
            this.labPurpose.Text = "Účel certifikátu";
            this.labPurpose.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnRemove);
            this.pnlButtons.Controls.Add(this.btnInfo);
            this.pnlButtons.Controls.Add(this.btnChange);
            this.pnlButtons.Dock = DockStyle.Right;
            this.pnlButtons.Location = new Point(383, 5);
            this.pnlButtons.Margin = new Padding(2);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new Padding(0, 0, 3, 0);
            this.pnlButtons.Size = new Size(27, 72);
            this.pnlButtons.TabIndex = 1;
            // 
            // CertificatePickerCtr
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.pnlMain);
            this.Margin = new Padding(2);
            this.MinimumSize = new Size(150, 82);
            this.Name = "CertificatePickerCtr";
            this.Size = new Size(415, 82);
            this.pnlMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlCertificateInfo.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
