using valvivex.lib.cgmserver;

namespace valvivex.lib.Certificates
{
    /// <summary>
    /// The library's own factory of the repository over the application server's certificate store, reached through
    /// the invoker the container gives for the module's core.
    /// </summary>
    public class ServerCertificateRepositoryFactory : ICertificateRepositoryFactory
    {
        readonly IValvivexContainer container;

        public ServerCertificateRepositoryFactory(IValvivexContainer container)
        {
            this.container = container;
        }

        public ICertificateRepository Create(int dlgOwner, ICertificateRepositoryFactoryCore core)
        {
            var invoker = container.Resolve<ICgmserverInvokerFactory>().CreateCgmserverInvoker(dlgOwner, core);
            return new ServerCertificateRepository(dlgOwner, invoker);
        }
    }
}
