/*
 * The picker over a list of certificates (the user's personal store): a grid with subject, issuer,
 * validity and thumbprint. A preselection is made by thumbprint or by issuer and serial number; OK
 * (or a double click) returns the selected certificate, and OK without a selection asks for one.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VALVIVEX.Tools.Certificates;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.Certificates
{
    internal class SelectCertificateFrm : FormBase
    {
        private CertificateCollection _certificates;
        private VALVIVEX.Tools.Certificates.Certificate _preselected;

        public SelectCertificateFrm()
        {
            InitializeComponent();
        }

        public CertificateCollection Certificates
        {
            get => _certificates;
            set
            {
                _certificates = value;
                grid.Rows.Clear();
                if (value == null)
                    return;
                foreach (var certificate in value)
                {
                    int row = grid.Rows.Add(certificate.SubjectCN, certificate.IssuerCN, certificate.NotAfter.ToShortDateString(),
                        certificate.HasPrivateKey ? "✓" : "", certificate.Thumbprint);
                    grid.Rows[row].Tag = certificate;
                }
                SelectRow(_preselected);
            }
        }

        public ICertificate2 SelectedCertificate
        {
            get => grid.CurrentRow?.Tag as VALVIVEX.Tools.Certificates.Certificate;
        }

        public void SetSelectedCertificate(ICertificateInfo certificateInfo)
        {
            _preselected = certificateInfo == null ? null : _certificates?.FirstOrDefault(c =>
                string.Equals(c.Issuer, certificateInfo.Issuer, StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.SerialNumber, certificateInfo.SerialNumber, StringComparison.OrdinalIgnoreCase));
            SelectRow(_preselected);
        }

        public void SetSelectedCertificate(string thumbprint)
        {
            _preselected = string.IsNullOrWhiteSpace(thumbprint) ? null : _certificates?.FirstOrDefault(c =>
                string.Equals(c.Thumbprint, thumbprint.Replace(" ", ""), StringComparison.OrdinalIgnoreCase));
            SelectRow(_preselected);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            SelectRow(_preselected);
        }

        private void SelectRow(VALVIVEX.Tools.Certificates.Certificate certificate)
        {
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (certificate != null && ReferenceEquals(row.Tag, certificate))
                {
                    grid.CurrentCell = row.Cells[0];
                    row.Selected = true;
                    return;
                }
            }
            if (certificate == null && grid.Rows.Count > 0)
                grid.CurrentCell = grid.Rows[0].Cells[0];
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (SelectedCertificate == null)
            {
                ShowError(Resources.MUST_SELECT_CERTIFICATE);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void grid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
                btnOK_Click(sender, e);
        }

        private void InitializeComponent()
        {
            this.grid = new DataGridView();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            //
            // grid
            //
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToResizeRows = false;
            this.grid.ReadOnly = true;
            this.grid.MultiSelect = false;
            this.grid.RowHeadersVisible = false;
            this.grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.BackgroundColor = SystemColors.Window;
            this.grid.Columns.Add("colSubject", "Vydán pro");
            this.grid.Columns.Add("colIssuer", "Vydal");
            this.grid.Columns.Add("colNotAfter", "Platnost do");
            this.grid.Columns.Add("colPrivateKey", "Soukromý klíč");
            this.grid.Columns.Add("colThumbprint", "Otisk");
            this.grid.Location = new Point(12, 12);
            this.grid.Size = new Size(676, 300);
            this.grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.grid.Name = "grid";
            this.grid.TabIndex = 0;
            this.grid.CellDoubleClick += new DataGridViewCellEventHandler(this.grid_CellDoubleClick);
            //
            // btnOK
            //
            this.btnOK.Location = new Point(452, 322);
            this.btnOK.Size = new Size(115, 28);
            this.btnOK.Text = "OK";
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 1;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(573, 322);
            this.btnCancel.Size = new Size(115, 28);
            this.btnCancel.Text = "Storno";
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 2;
            //
            // SelectCertificateFrm
            //
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(700, 362);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.MinimizeBox = false;
            this.Name = "SelectCertificateFrm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Výběr certifikátu";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
        }

        private DataGridView grid;
        private Button btnOK;
        private Button btnCancel;
    }
}
