/*
 * Outcome of one send: the response or error JSON, plus the HTTP status, which stays null when
 * none was set.
 */
using Newtonsoft.Json.Linq;
using System.Runtime.InteropServices;

namespace valvivex.HttpService
{
    [ComVisible(false)]
    public class SenderResult
    {
        public JObject json { get; set; }

        public int? HttpStatus { get; set; }
    }
}
