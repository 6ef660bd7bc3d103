using System;
using VALVIVEX.Tools.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
	/// <summary>
	/// The interface for the userinterface related to certificates.
	/// </summary>
	[System.Runtime.InteropServices.Guid("0B123D4D-7FF9-4EEE-8A71-7C3AEA34B683")]
	[System.Runtime.InteropServices.ComVisible(true)]
	public interface ICertificateUI
	{
		/// <summary>
		/// Shows the select certificate dialog that allows to pick one.
		/// If the preferred parameter is not null this certificate will be highlighted automatically.
		/// </summary>
		/// <param name="preferredCertificate">The preferred certificate.</param>
		/// <param name="dlgOwnerHandle">handle of owner for the dialog as IntPtr or null.</param>
		Certificate SelectCertificateFromPersonalStore(ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle);
	}
}
