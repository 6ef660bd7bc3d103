/*
 * Holds the issuer, serial number and thumbprint that ValvivexCertificateUI writes to and reads
 * from XML.
 */
using valvivex.lib.Certificates;

namespace VALVIVEX.Tools.UI.Certificates
{
	internal class CertificateSelector : ICertificateSelector
	{
		public string Issuer { get; set; }
		public string SerialNumber { get; set; }
		public string Thumbprint { get; set; }
	}
}
