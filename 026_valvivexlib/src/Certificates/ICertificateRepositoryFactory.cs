namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Creates the repository of the application server's certificates.
    /// </summary>
    public interface ICertificateRepositoryFactory
    {
        ICertificateRepository Create(int dlgOwner, ICertificateRepositoryFactoryCore core);
    }
}
