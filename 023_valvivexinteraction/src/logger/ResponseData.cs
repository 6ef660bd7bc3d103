/*
 * Holds the HTTP status code and body text returned together by HttpResponseData.
 */
using System.Runtime.InteropServices;

namespace valvivex.interaction.logger
{
    [ComVisible(false)]
    public class ResponseData
    {
        public int? ResponseCode { get; set; }
        public string ResponseBody { get; set; }
        public ResponseData()
        {
        }
    }
}
