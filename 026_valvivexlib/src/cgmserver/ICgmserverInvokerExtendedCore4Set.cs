namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Sets the value of the Authorization header.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore4Set
    {
        string BaseAuthorization { set; }
    }
}
