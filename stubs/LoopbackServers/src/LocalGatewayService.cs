// Stands in for the local web gateway of the record-database server through which 017's older login
// (raldezo.ComValvivexLogin, DirectProxy: plain HTTP to 127.0.0.1:12385, the port the code names) posts its SOAP
// requests for the application server: each POST is passed on, with its SOAPAction, to the application server (the
// stand-in "appserver" at https://127.0.0.1:<AppServerPort>/, port from LOOPBACK_APPSERVER_PORT, else 18470) and its
// answer (a fault too) is handed back. Runs start it on the code's port ("gateway=12385").
using System;
using System.IO;
using System.Net;

namespace LoopbackServers
{
    public class LocalGatewayService : HttpLoopbackService
    {
        public override string Name => "gateway";
        public override int DefaultPort => 18521;

        public int AppServerPort = int.TryParse(Environment.GetEnvironmentVariable("LOOPBACK_APPSERVER_PORT"), out int port) ? port : 18470;

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Reply(context, 405, "POST only", "text/plain");
                return;
            }
            string path = "/" + context.Request.Url.AbsolutePath.TrimStart('/');
            var request = (HttpWebRequest)WebRequest.Create("https://127.0.0.1:" + AppServerPort + path);
            request.Method = "POST";
            request.Proxy = null;
            request.ContentType = context.Request.ContentType;
            request.Headers.Add("SOAPAction", context.Request.Headers["SOAPAction"] ?? "");
            // the application server's certificate: the loopback stand-ins' own
            request.ServerCertificateValidationCallback = (s, certificate, chain, errors) =>
                certificate != null && certificate.Subject.Contains("O=VALVIVEX loopback");
            using (var body = context.Request.InputStream)
            using (var upstream = request.GetRequestStream())
                body.CopyTo(upstream);
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException e) when (e.Response is HttpWebResponse failed) { response = failed; }
            using (response)
            using (var answer = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(answer);
                Console.WriteLine("gateway: " + path + " " + context.Request.Headers["SOAPAction"] + " -> " + (int)response.StatusCode);
                Reply(context, (int)response.StatusCode, answer.ToArray(), response.ContentType);
            }
        }
    }
}
