/*
 * Carries the status code, message and JSON body of a server answer. Until they are changed, it
 * reads as Created with an empty message and an empty JSON object.
 */
namespace valvivex.eNeschopenka {
    using Newtonsoft.Json.Linq;
    using System.Net;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    class ValvivexServerResult {
        public HttpStatusCode StatusCode = HttpStatusCode.Created;
        public string Message = string.Empty;
        public JObject responseJson = new JObject();
    }
}
