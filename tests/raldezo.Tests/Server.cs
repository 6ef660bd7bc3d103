using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml;
using LoopbackServers;

namespace raldezo.Tests
{
    /// <summary>
    /// The application-server stand-in on 127.0.0.1:18471, started once; its certificate is put into the settings
    /// (serverCertificate) as the host's configuration would carry it.
    /// </summary>
    public static class Server
    {
        public const int Port = 18471;
        static readonly object gate = new object();
        static ApplicationServerService service;

        public static void Start()
        {
            lock (gate)
            {
                if (service != null)
                    return;
                // the stand-in serves the certificate that App.config names (serverCertificate): the settings are read
                // before a test starts the stand-in
                Environment.SetEnvironmentVariable("LOOPBACK_HTTPS_PFX",
                    Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "loopback-https.pfx"));
                service = new ApplicationServerService();
                service.Start(Port);
            }
        }

        /// <summary> The stand-in's certificate, base64 (DER). </summary>
        public static string Certificate()
        {
            string pfx = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PFX")
                ?? Path.Combine(Path.GetTempPath(), "loopback-https", "server.pfx");
            string password = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PASSWORD") ?? "loopback";
            return Convert.ToBase64String(new X509Certificate2(pfx, password).Export(X509ContentType.Cert));
        }

        /// <summary> The host's init XML for a practice database of its own (so tests don't share one). </summary>
        public static XmlElement InitXml(string aisUrl, params string[] modules)
        {
            string xml = "<Init><AisType>PCDOKTOR</AisType><AisUrl>" + aisUrl + "</AisUrl><ServerName>127.0.0.1</ServerName>"
                + "<ServerPort>" + Port + "</ServerPort><Serial>SN-0001</Serial>"
                + "<Products><Product>{8FE2C676-72E8-4024-9066-710FE32112E8}</Product></Products><Modules>";
            foreach (var m in modules)
                xml += "<Module><ModuleName>" + m + "</ModuleName><Version>1</Version></Module>";
            var doc = new XmlDocument();
            doc.LoadXml(xml + "</Modules></Init>");
            return doc.DocumentElement;
        }

        /// <summary> A client whose background pipeline has run to its end for the given init XML. </summary>
        public static Client Session(XmlElement init, Action<Client> meanwhile = null)
        {
            Start();
            var client = new Client(new valvivex.lib.ValvivexContainer());
            var done = new ManualResetEventSlim();
            client.ProgressObserver.Subscribe(_ => { }, _ => done.Set(), done.Set);
            client.Init2Xml(init);
            meanwhile?.Invoke(client);
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The background pipeline did not end.");
            return client;
        }
    }
}
