using System.Collections.Generic;

namespace valvivex.lib.cgmserver
{
    /// <summary>
    /// Adds the content type, the accepted response type and the extra headers of the request.
    /// </summary>
    public interface ICgmserverInvokerCore3 : ICgmserverInvokerCore2
    {
        string ContentType { get; }
        string ResponseAccept { get; }
        IDictionary<string, string> Headers { get; }
    }
}
