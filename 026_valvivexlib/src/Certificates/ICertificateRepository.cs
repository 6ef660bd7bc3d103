namespace valvivex.lib.Certificates
{
    /// <summary>
    /// A store of certificates (the local user's store, or the application server's).
    /// </summary>
    public interface ICertificateRepository
    {
        ICertificateDescriptor[] LoadServerCertificates(ICertificateFilter filter);

        ICertificateImportReport ImportCertificate(byte[] pkcs12, string password);
    }
}
