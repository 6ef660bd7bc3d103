/*
 * Shows a certificate's fields in a read-only modal dialog. The Certificate property passes the
 * wrapper to the bindable component that every text box and the check box are bound to, and
 * ShowCertificate creates, shows and disposes the form in one call.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Certificates
{
    using VALVIVEX.Tools.UI.Common;

    partial class CertificateDescriptorFrm : FormBase
    {
        public CertificateDescriptorFrm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets/sets certificate descriptor object
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public CertificateDescriptorWrapper Certificate
        {
            get { return certificateDescriptorCmp.InternalObject; }
            set { certificateDescriptorCmp.InternalObject = value; }
        }

        /// <summary>
        /// Shows certificate
        /// </summary>
        /// <param name="dlgOwner">Owner of dialog</param>
        /// <param name="certificate">Certificate to show</param>
        public static void ShowCertificate(IWin32Window dlgOwner, CertificateDescriptorWrapper certificate)
        {
            // A null certificate is rejected before any form is created.
            if (certificate == null)
                throw new ArgumentNullException("certificate");
            // ShowDialog blocks until the dialog closes, and the using block disposes the form
            // afterwards because closing a modal form does not dispose it.
            using (var dlg = new CertificateDescriptorFrm())
            {
                dlg.Certificate = certificate;
                dlg.ShowDialog(dlgOwner);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
