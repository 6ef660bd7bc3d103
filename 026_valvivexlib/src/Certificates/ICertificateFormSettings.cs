namespace valvivex.lib.Certificates
{
    /// <summary>
    /// What the certificate picker shows; a null flag hides its check box.
    /// </summary>
    public interface ICertificateFormSettings
    {
        bool? ShowCertificatesWithoutPrivateKey { get; set; }
        bool? ShowExpiredCertificates { get; set; }
        string[] SupportedAuthorities { get; set; }
    }
}
