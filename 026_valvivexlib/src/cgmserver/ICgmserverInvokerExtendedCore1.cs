namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// The HTTP method of the request (else POST with a body, GET without).
    /// </summary>
    public interface ICgmserverInvokerExtendedCore1
    {
        string HttpMethod { get; }
    }
}
