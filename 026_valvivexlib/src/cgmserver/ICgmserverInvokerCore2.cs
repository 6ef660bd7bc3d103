namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Adds the AIS (the business application) the call is made for.
    /// </summary>
    public interface ICgmserverInvokerCore2 : ICgmserverInvokerCore
    {
        string AisType { get; }
        string AisUrl { get; }
    }
}
