/*
 * Shows one server certificate (subject, issuer, serial number, validity, key usage, private key, thumbprint)
 * read-only, bound through CertificateDescriptorCmp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ETrzby.ETrzbyServerServiceReference;

namespace ETrzby.UI
{
    internal class CertificateDescriptorFrm : ETrzbyFormBase
    {
        private CertificateDescriptorCmp certificateDescriptorCmp1;
        private TableLayoutPanel pnlFields;
        private Button btnClose;

        private CertificateDescriptorFrm()
        {
            InitializeComponent();
        }

        public static void ShowCertificate(IWin32Window dlgOwner, CertificateDescriptorType certificate)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));
            using (var frm = new CertificateDescriptorFrm())
            {
                frm.certificateDescriptorCmp1.InternalObject = certificate;
                frm.ShowDialog(dlgOwner);
            }
        }

        private void AddField(string caption, string member)
        {
            var box = new TextBox { ReadOnly = true, Dock = DockStyle.Fill, Name = "txt" + member };
            box.DataBindings.Add("Text", certificateDescriptorCmp1, member, true, DataSourceUpdateMode.Never);
            pnlFields.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            pnlFields.Controls.Add(box);
        }

        private void InitializeComponent()
        {
            certificateDescriptorCmp1 = new CertificateDescriptorCmp();
            pnlFields = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8), Name = "pnlFields", AutoScroll = true };
            pnlFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnlFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            btnClose = DialogLayout.Button("btnClose", "Zavřít", DialogResult.Cancel);
            SuspendLayout();
            AddField("Předmět:", nameof(CertificateDescriptorType.Subject));
            AddField("Vydavatel:", nameof(CertificateDescriptorType.Issuer));
            AddField("Sériové číslo:", nameof(CertificateDescriptorType.SerialNumber));
            AddField("Platnost od:", nameof(CertificateDescriptorType.NotBefore));
            AddField("Platnost do:", nameof(CertificateDescriptorType.NotAfter));
            AddField("Použití klíče:", nameof(CertificateDescriptorType.KeyUsage));
            AddField("Rozšířené použití:", nameof(CertificateDescriptorType.EnhancedKeyUsage));
            AddField("Popisný název:", nameof(CertificateDescriptorType.FriendlyName));
            AddField("Privátní klíč:", nameof(CertificateDescriptorType.HasPrivateKey));
            AddField("Otisk:", nameof(CertificateDescriptorType.Thumbprint));
            Controls.Add(pnlFields);
            DialogLayout.AddButtons(this, btnClose);
            AcceptButton = btnClose;
            CancelButton = btnClose;
            ClientSize = new Size(520, 340);
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Name = "CertificateDescriptorFrm";
            Text = "Certifikát";
            ResumeLayout(false);
        }
    }
}
