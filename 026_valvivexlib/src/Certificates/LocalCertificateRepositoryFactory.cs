namespace valvivex.lib.Certificates
{
    /// <summary>
    /// The library's own factory of repositories over the current user's personal certificate store.
    /// </summary>
    public class LocalCertificateRepositoryFactory : ICertificateRepositoryFactory2
    {
        public ICertificateRepository CreateLocalCertificateRepository(int dlgOwner, string repositoryName)
        {
            return new LocalCertificateRepository(repositoryName);
        }
    }
}
