namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The value of the Authorization header (for example "Basic " and the Base64 of user:password).
    /// </summary>
    public interface ICgmserverInvokerExtendedCore4
    {
        string BaseAuthorization { get; }
    }
}
