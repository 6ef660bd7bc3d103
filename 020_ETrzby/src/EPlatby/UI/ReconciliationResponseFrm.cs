/*
 * Shows a terminal's reconciliation response in a read-only modal dialog. The static ShowDialog
 * checks that the response is not null, builds the form through the private constructor and
 * assigns Response. The Response setter fills the read-only text boxes and the disabled check box,
 * then picks the caption. The dialog then runs modally and is disposed when it closes. The XML
 * button opens the raw terminal reply in NotepadFrm.
 */
using EPlatby.Communication;
using ETrzby.UI.Trzba;
using System;
using System.Windows.Forms;

namespace EPlatby.UI
{
    /// <summary>
    /// Shows result of reconciliation (batch closure) call.
    /// </summary>
    internal class ReconciliationResponseFrm : EPlatbyFormBase
    {
        /// <summary>
        /// Backing field for Response; writes go through the setter so the controls match it.
        /// </summary>
        private ReconciliationResponse _response;

        #region Private methods

        /// <summary>
        /// Private, so ShowDialog is the only way to create the form, and it always assigns
        /// Response before display.
        /// </summary>
        private ReconciliationResponseFrm()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            // The button is both AcceptButton and CancelButton, so Enter and Escape also close the
            // dialog.
            Close();
        }

        private void btnShowXML_Click(object sender, EventArgs e)
        {
            // The wait cursor covers opening the XML viewer; it is reset below because the catch
            // swallows any exception.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // Bare line feeds become CRLF so the Windows text box breaks lines, for example
                // "a\nb" becomes "a\r\nb".
                NotepadFrm.ShowDialog(this, Response.EFTPOSResponseXml.Replace("\n", "\r\n"), ETrzby.Properties.Resources.EP_RAW_EFTPOS_RESPONSE);
            }
            catch (Exception ex)
            {
                // A failure here is passed to ShowError instead of leaving the click handler.
                ShowError(ex);
            }
            Cursor.Current = Cursors.Default;
        }
        #endregion

        /// <summary>
        /// Response to display.
        /// </summary>
        private ReconciliationResponse Response
        {
            get
            {
                return _response;
            }
            set
            {
                _response = value;
                // ShowDialog never passes null, but a null value clears every field and unticks
                // the box.
                if (value == null)
                {
                    txtResponseCode.Text = txtWorkstationID.Text = txtTimeStamp.Text = txtSTAN.Text = txtTerminalID.Text = String.Empty;
                    chbWithClosure.Checked = false;
                }
                else
                {
                    txtTerminalID.Text = value.TerminalID;
                    txtSTAN.Text = value.STAN;
                    // A missing timestamp shows as empty; otherwise DateTime.ToString formats it
                    // with the current culture.
                    txtTimeStamp.Text = value.TimeStamp == null ? String.Empty : value.TimeStamp.Value.ToString();
                    txtResponseCode.Text = value.ResponseCode;
                    txtWorkstationID.Text = value.WorkstationID;
                    chbWithClosure.Checked = value.WithClosure;
                }
                // The caption follows the check box after it is updated, so a null response gets
                // the plain reconciliation title.
                Text = chbWithClosure.Checked ? ETrzby.Properties.Resources.EP_RECONCILIATION_WITH_CLOSURE_RESULT : ETrzby.Properties.Resources.EP_RECONCILIATION_RESULT;
            }
        }

        #region Public methods

        /// <summary>
        /// Shows data form on the screen.
        /// </summary>
        /// <param name="dlgOwner">Modal dialog owner.</param>
        /// <param name="response">Response from terminal.</param>
        /// <exception cref="System.ArgumentNullException">If the <paramref name="response"/> is a null reference.</exception>
        public static void ShowDialog(IWin32Window dlgOwner, ReconciliationResponse response)
        {
            // Rejected before any form is created, so there is nothing to dispose.
            if (response == null)
                throw new ArgumentNullException("response");
            // The using block disposes the form and its controls once the modal loop returns.
            using (ReconciliationResponseFrm frm = new ReconciliationResponseFrm())
            {
                // Set before ShowDialog so the fields are filled before the first paint.
                frm.Response = response;
                frm.ShowDialog(dlgOwner);
            }
        }
        #endregion

        #region Designer

        /// <summary>
        /// Holds the tooltip created in InitializeComponent; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTerminalID;
        private System.Windows.Forms.TextBox txtTerminalID;
        private System.Windows.Forms.TextBox txtSTAN;
        private System.Windows.Forms.Label lblSTAN;
        private System.Windows.Forms.TextBox txtTimeStamp;
        private System.Windows.Forms.Label lblTimeStamp;
        private System.Windows.Forms.Label lblWithClosure;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnShowXML;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox txtResponseCode;
        private System.Windows.Forms.Label lblResponseCode;
        private System.Windows.Forms.CheckBox chbWithClosure;
        private System.Windows.Forms.TextBox txtWorkstationID;
        private System.Windows.Forms.Label lblWorkstationID;

        /// <summary>
        ///  Clean up any resources used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, never from the
            // finalizer path.
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            lblTerminalID = new System.Windows.Forms.Label();
            txtTerminalID = new System.Windows.Forms.TextBox();
            txtSTAN = new System.Windows.Forms.TextBox();
            lblSTAN = new System.Windows.Forms.Label();
            txtTimeStamp = new System.Windows.Forms.TextBox();
            lblTimeStamp = new System.Windows.Forms.Label();
            lblWithClosure = new System.Windows.Forms.Label();
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            txtResponseCode = new System.Windows.Forms.TextBox();
            lblResponseCode = new System.Windows.Forms.Label();
            chbWithClosure = new System.Windows.Forms.CheckBox();
            btnClose = new System.Windows.Forms.Button();
            btnShowXML = new System.Windows.Forms.Button();
            toolTip = new System.Windows.Forms.ToolTip(components);
            lblWorkstationID = new System.Windows.Forms.Label();
            txtWorkstationID = new System.Windows.Forms.TextBox();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // lblTerminalID
            // 
            lblTerminalID.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblTerminalID.AutoSize = true;
            lblTerminalID.Location = new System.Drawing.Point(13, 21);
            lblTerminalID.Name = "lblTerminalID";
            lblTerminalID.Size = new System.Drawing.Size(63, 13);
            lblTerminalID.TabIndex = 0;
            lblTerminalID.Text = "ID terminálu";
            // 
            // txtTerminalID
            // 
            txtTerminalID.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtTerminalID.BackColor = System.Drawing.SystemColors.Info;
            txtTerminalID.Location = new System.Drawing.Point(115, 18);
            txtTerminalID.Name = "txtTerminalID";
            txtTerminalID.ReadOnly = true;
            txtTerminalID.Size = new System.Drawing.Size(236, 20);
            txtTerminalID.TabIndex = 1;
            txtTerminalID.TabStop = false;
            // 
            // txtSTAN
            // 
            txtSTAN.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtSTAN.BackColor = System.Drawing.SystemColors.Info;
            txtSTAN.Location = new System.Drawing.Point(115, 44);
            txtSTAN.Name = "txtSTAN";
            txtSTAN.ReadOnly = true;
            txtSTAN.Size = new System.Drawing.Size(236, 20);
            txtSTAN.TabIndex = 3;
            txtSTAN.TabStop = false;
            // 
            // lblSTAN
            // 
            lblSTAN.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblSTAN.AutoSize = true;
            lblSTAN.Location = new System.Drawing.Point(13, 47);
            lblSTAN.Name = "lblSTAN";
            lblSTAN.Size = new System.Drawing.Size(96, 13);
            lblSTAN.TabIndex = 2;
            lblSTAN.Text = "Transakce (STAN)";
            // 
            // txtTimeStamp
            // 
            txtTimeStamp.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtTimeStamp.BackColor = System.Drawing.SystemColors.Info;
            txtTimeStamp.Location = new System.Drawing.Point(115, 70);
            txtTimeStamp.Name = "txtTimeStamp";
            txtTimeStamp.ReadOnly = true;
            txtTimeStamp.Size = new System.Drawing.Size(236, 20);
            txtTimeStamp.TabIndex = 5;
            txtTimeStamp.TabStop = false;
            // 
            // lblTimeStamp
            // 
            lblTimeStamp.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblTimeStamp.AutoSize = true;
            lblTimeStamp.Location = new System.Drawing.Point(13, 73);
            lblTimeStamp.Name = "lblTimeStamp";
            lblTimeStamp.Size = new System.Drawing.Size(81, 13);
            lblTimeStamp.TabIndex = 4;
            lblTimeStamp.Text = "Časová značka";
            // 
            // lblWithClosure
            // 
            lblWithClosure.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblWithClosure.AutoSize = true;
            lblWithClosure.Location = new System.Drawing.Point(13, 125);
            lblWithClosure.Name = "lblWithClosure";
            lblWithClosure.Size = new System.Drawing.Size(68, 13);
            lblWithClosure.TabIndex = 8;
            lblWithClosure.Text = "S uzavřením";
            toolTip.SetToolTip(lblWithClosure, "Celková suma zaplacená kartou");
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel.Controls.Add(txtWorkstationID, 1, 5);
            tableLayoutPanel.Controls.Add(lblWorkstationID, 0, 5);
            tableLayoutPanel.Controls.Add(txtTerminalID, 1, 0);
            tableLayoutPanel.Controls.Add(lblWithClosure, 0, 4);
            tableLayoutPanel.Controls.Add(lblSTAN, 0, 1);
            tableLayoutPanel.Controls.Add(txtTimeStamp, 1, 2);
            tableLayoutPanel.Controls.Add(txtSTAN, 1, 1);
            tableLayoutPanel.Controls.Add(lblTimeStamp, 0, 2);
            tableLayoutPanel.Controls.Add(lblTerminalID, 0, 0);
            tableLayoutPanel.Controls.Add(txtResponseCode, 1, 3);
            tableLayoutPanel.Controls.Add(lblResponseCode, 0, 3);
            tableLayoutPanel.Controls.Add(chbWithClosure, 1, 4);
            tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
            tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.Padding = new System.Windows.Forms.Padding(10, 15, 20, 0);
            tableLayoutPanel.RowCount = 6;
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel.Size = new System.Drawing.Size(374, 171);
            tableLayoutPanel.TabIndex = 2;
            // 
            // txtResponseCode
            // 
            txtResponseCode.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtResponseCode.BackColor = System.Drawing.SystemColors.Info;
            txtResponseCode.Location = new System.Drawing.Point(115, 96);
            txtResponseCode.Name = "txtResponseCode";
            txtResponseCode.ReadOnly = true;
            txtResponseCode.Size = new System.Drawing.Size(236, 20);
            txtResponseCode.TabIndex = 7;
            txtResponseCode.TabStop = false;
            // 
            // lblResponseCode
            // 
            lblResponseCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblResponseCode.AutoSize = true;
            lblResponseCode.Location = new System.Drawing.Point(13, 99);
            lblResponseCode.Name = "lblResponseCode";
            lblResponseCode.Size = new System.Drawing.Size(73, 13);
            lblResponseCode.TabIndex = 6;
            lblResponseCode.Text = "Kód odpovědi";
            toolTip.SetToolTip(lblResponseCode, "Expirace karty ve formátu MMRR");
            // 
            // chbWithClosure
            // 
            chbWithClosure.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            chbWithClosure.Enabled = false;
            chbWithClosure.Location = new System.Drawing.Point(115, 122);
            chbWithClosure.Name = "chbWithClosure";
            chbWithClosure.Size = new System.Drawing.Size(236, 20);
            chbWithClosure.TabIndex = 9;
            chbWithClosure.UseVisualStyleBackColor = true;
            // 
            // btnClose
            // 
            btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(272, 179);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(90, 30);
            btnClose.TabIndex = 0;
            btnClose.Text = "&Zavřít";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;
            // 
            // btnShowXML
            // 
            btnShowXML.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            btnShowXML.Location = new System.Drawing.Point(12, 179);
            btnShowXML.Name = "btnShowXML";
            btnShowXML.Size = new System.Drawing.Size(125, 30);
            btnShowXML.TabIndex = 1;
            btnShowXML.Text = "Odpověď terminálu";
            toolTip.SetToolTip(btnShowXML, "Zobrazí surovou odpověď terminálu ve formátu XML");
            btnShowXML.UseVisualStyleBackColor = true;
            btnShowXML.Click += btnShowXML_Click;
            // 
            // lblWorkstationID
            // 
            lblWorkstationID.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblWorkstationID.AutoSize = true;
            lblWorkstationID.Location = new System.Drawing.Point(13, 151);
            lblWorkstationID.Name = "lblWorkstationID";
            lblWorkstationID.Size = new System.Drawing.Size(75, 13);
            lblWorkstationID.TabIndex = 10;
            lblWorkstationID.Text = "Jméno stanice";
            toolTip.SetToolTip(lblWorkstationID, "Expirace karty ve formátu MMRR");
            // 
            // txtWorkstationID
            // 
            txtWorkstationID.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtWorkstationID.BackColor = System.Drawing.SystemColors.Info;
            txtWorkstationID.Location = new System.Drawing.Point(115, 148);
            txtWorkstationID.Name = "txtWorkstationID";
            txtWorkstationID.ReadOnly = true;
            txtWorkstationID.Size = new System.Drawing.Size(236, 20);
            txtWorkstationID.TabIndex = 11;
            txtWorkstationID.TabStop = false;
            // 
            // ReconciliationResponseFrm
            // 
            AcceptButton = btnClose;
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            BackColor = System.Drawing.Color.FromArgb(237, 244, 255);
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(374, 221);
            Controls.Add(btnShowXML);
            Controls.Add(btnClose);
            Controls.Add(tableLayoutPanel);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(390, 260);
            Name = "ReconciliationResponseFrm";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Výsledek uzávěrky";
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        #endregion
    }
}
