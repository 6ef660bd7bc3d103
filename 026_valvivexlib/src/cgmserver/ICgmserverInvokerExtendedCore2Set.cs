namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Sets the time-out of the request.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore2Set
    {
        int Timeout { set; }
    }
}
