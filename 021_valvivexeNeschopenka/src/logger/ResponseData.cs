/*
 * Carries a response's optional numeric code and its body text, either of which may be null.
 */
using System.Runtime.InteropServices;

namespace valvivex.eNeschopenka.logger
{
    [ComVisibleAttribute(false)]
    public class ResponseData
    {
        public int? ResponseCode { get; set; }

        public string ResponseBody { get; set; }
    }
}
