/*
 * Default certificate form settings: both nullable flags start as false rather than null, and
 * SupportedAuthorities stays null until a caller sets it.
 */
namespace VALVIVEX.Tools.UI.Certificates
{
    using valvivex.lib.Certificates;

    class CertificateFormSettings : ICertificateFormSettings
    {
        public CertificateFormSettings()
        {
            this.ShowCertificatesWithoutPrivateKey = false;
            this.ShowExpiredCertificates = false;
        }

        public bool? ShowCertificatesWithoutPrivateKey { get; set; }

        public bool? ShowExpiredCertificates { get; set; }

        public string[] SupportedAuthorities { get; set; }
    }
}
