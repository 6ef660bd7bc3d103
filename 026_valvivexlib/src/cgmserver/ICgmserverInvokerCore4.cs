namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Adds the root address of the server (scheme, host, port and path), against which relative base addresses are taken.
    /// </summary>
    public interface ICgmserverInvokerCore4 : ICgmserverInvokerCore3
    {
        string AbsoluteUri { get; }
    }
}
