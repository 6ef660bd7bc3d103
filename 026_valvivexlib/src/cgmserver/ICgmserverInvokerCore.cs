using valvivex.lib.service;

namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// What a call to the application server is made for: the server, the login and the calling module.
    /// The invoker also reads the extended cores (ICgmserverInvokerCore3, ICgmserverInvokerExtendedCore1..7)
    /// when the object implements them.
    /// </summary>
    public interface ICgmserverInvokerCore : ILoginInfo, ILoginInfoGlobal, IGlobalApplicationConfiguration
    {
    }
}
