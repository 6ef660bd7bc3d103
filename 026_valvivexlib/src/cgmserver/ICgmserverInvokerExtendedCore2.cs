namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The time-out of the request in milliseconds.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore2
    {
        int Timeout { get; }
    }
}
