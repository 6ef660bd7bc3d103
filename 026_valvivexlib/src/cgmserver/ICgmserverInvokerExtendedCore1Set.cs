namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Sets the HTTP method of the request.
    /// </summary>
    public interface ICgmserverInvokerExtendedCore1Set
    {
        string HttpMethod { set; }
    }
}
