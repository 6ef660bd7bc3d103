namespace valvivex.lib.Certificates
{
    /// <summary>
    /// Creates repositories over the local user's certificate store.
    /// </summary>
    public interface ICertificateRepositoryFactory2
    {
        ICertificateRepository CreateLocalCertificateRepository(int dlgOwner, string repositoryName);
    }
}
