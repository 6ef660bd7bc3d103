namespace valvivex.lib.Certificates
{
    /// <summary>
    /// What a module hands the certificate repository factory to reach the application server.
    /// </summary>
    public interface ICertificateRepositoryFactoryCore : valvivex.lib.cgmserver.ICgmserverInvokerCore
    {
    }
}
