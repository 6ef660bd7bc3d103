// Stands in for the licence server that 022 (DialogLicence.LicenceEnrolWeb.TryDownload) downloads a renewed licence
// from: GET <webLicenceUrl> (appSettings, e.g. http://127.0.0.1:18450/licence/licence.php) with Basic authorization
// (serial, key), answered on success with <EncryptedLicence>...</EncryptedLicence>. This stand-in always refuses:
// a request without Basic authorization gets 401 with a Basic challenge, one with it gets 403. It issues no licence.
using System.Net;

namespace LoopbackServers
{
    public class LicenceService : HttpLoopbackService
    {
        public override string Name => "licence";
        public override int DefaultPort => 18450;

        protected override void Handle(HttpListenerContext context)
        {
            string authorization = context.Request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("Basic "))
            {
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"licence\"");
                Reply(context, 401, "Unauthorized", "text/plain");
                return;
            }
            Reply(context, 403, "Licence refused", "text/plain");
        }
    }
}
