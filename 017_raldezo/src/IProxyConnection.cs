namespace raldezo
{
    /// <summary>
    /// Spojení na server, jak je vytváří HttpProxyFactory: volání SOAP (IHttpProxy) a konfigurace přihlášení (ILoginConfig).
    /// </summary>
    public interface IProxyConnection : IHttpProxy, ILoginConfig
    {
    }
}
