/*
 * Shows the certificate picker over the current user's personal store. Each path opens a read-only
 * CurrentUser X509Store, wraps every certificate in Certificate, and loads the list into
 * SelectCertificateFrm. It then preselects a preferred entry, either by certificate info or by
 * thumbprint, and returns the chosen X509Certificate2, or null when nothing is chosen. The store
 * is closed in finally even if the dialog throws. With ClassInterfaceType.None, COM sees only the
 * ICertificateUI members, not the static methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VALVIVEX.Tools.Certificates;
using valvivex.lib.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
	[ComVisible(true)]
	[Guid("694A88CA-1245-42AF-9235-2D7F1B851737")]
	[ClassInterface(ClassInterfaceType.None)]
	public class CertificateUI : ICertificateUI, valvivex.lib.Certificates.ICertificateUI
	{
		/// <summary>
		/// Creates a throwaway instance and forwards to the ICertificateInfo overload.
		/// </summary>
		public static System.Security.Cryptography.X509Certificates.X509Certificate2 SelectCertificateFromPersonalStore(ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle)
		{
			var ui = new CertificateUI();
			return ui.SelectCertificate4PersonalStore(preferredCertificate, dlgOwnerHandle);
		}
		/// <summary>
		/// The COM interface's form of the personal-store picker: the chosen certificate wrapped in
		/// Certificate, or null.
		/// </summary>
		Certificate ICertificateUI.SelectCertificateFromPersonalStore(ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle)
		{
			var selected = this.SelectCertificate4PersonalStore(preferredCertificate, dlgOwnerHandle);
			return selected == null ? null : new Certificate(selected);
		}
		public X509Certificate2 SelectCertificate4PersonalStore(X509Certificate2 preferredCertificate, IntPtr dlgOwnerHandle)
		{
			// A null preferred certificate passes null on instead of building CertificateInfo from
			// it.
			ICertificateInfo cert = preferredCertificate == null ? null : new Certificate(preferredCertificate).CertificateInfo;
			return this.SelectCertificate4PersonalStore(cert, dlgOwnerHandle);
		}
		public X509Certificate2 SelectCertificate4PersonalStore(ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle)
		{
			VALVIVEX.Tools.Certificates.CertificateCollection certs = null;
			ICertificate2 selectedCertificate = null;
			X509Store store = null;
			try
			{
				// With only a location given, X509Store opens the personal (My) store, so
				// certificates from other stores never appear.
				store = new X509Store(StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadOnly);
				certs = new VALVIVEX.Tools.Certificates.CertificateCollection();
				foreach (var certificate in store.Certificates)
				{
					certs.Add(new Certificate(certificate));
				}

				var ownerForm = UIHelper.WindowFromHandle(dlgOwnerHandle);
				using (var frm = new SelectCertificateFrm())
				{
					frm.Certificates = certs;
					frm.SetSelectedCertificate(preferredCertificate);
					if (frm.ShowDialog(ownerForm) == DialogResult.OK)
					{
						selectedCertificate = frm.SelectedCertificate;
					}
				}
			}
			finally
			{
				if (store != null)
				{
					store.Close();
				}
			}
			// Null when the dialog was cancelled or closed with no selection.
			return selectedCertificate == null ? null : selectedCertificate.Certificate;
		}

		/// <summary>
		/// Same flow as the instance overload, but it preselects by thumbprint string.
		/// ValvivexCertificateUI passes a null string here when it has no initial selector.
		/// </summary>
		public static System.Security.Cryptography.X509Certificates.X509Certificate2 SelectCertificateFromPersonalStore(string preferredCertificateThumbprint, IntPtr dlgOwnerHandle)
		{
			VALVIVEX.Tools.Certificates.CertificateCollection certs = null;
			ICertificate2 selectedCertificate = null;

			X509Store store = null;
			try
			{
				store = new X509Store(StoreLocation.CurrentUser);
				store.Open(OpenFlags.ReadOnly);
				certs = new VALVIVEX.Tools.Certificates.CertificateCollection();
				foreach (var certificate in store.Certificates)
				{
					certs.Add(new Certificate(certificate));
				}

				var ownerForm = UIHelper.WindowFromHandle(dlgOwnerHandle);
				using (var frm = new SelectCertificateFrm())
				{
					frm.Certificates = certs;
					frm.SetSelectedCertificate(preferredCertificateThumbprint);
					if (frm.ShowDialog(ownerForm) == DialogResult.OK)
					{
						selectedCertificate = frm.SelectedCertificate;
					}
				}
			}
			finally
			{
				if (store != null)
				{
					store.Close();
				}
			}
			return selectedCertificate == null ? null : selectedCertificate.Certificate;
		}
	}
}
