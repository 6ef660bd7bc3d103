using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using LoopbackServers;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// The module as the host runs it: the authority's B2B service (127.0.0.1:18460) and the company server's eneschopenka/
    /// app (HTTPS, 127.0.0.1:18461) in-process, a signing certificate with its private key in Mono's CurrentUser "My" store
    /// (made with openssl and imported with certmgr), the "Ca" store the module installs its CA certificates into, and one
    /// eNeschopenkaSender initialised with Data/initialize.xml (whose licence date does not pass the module's licence check).
    /// </summary>
    public static class Module
    {
        public const int CsszPort = 18460, ServerPort = 18461;
        static readonly object gate = new object();
        static eNeschopenkaSender sender;

        public static CsszB2BService Cssz { get; private set; }
        public static EneschopenkaServerService Server { get; private set; }

        /// <summary>Thumbprint of the signing (and SSL client) certificate the user XML names.</summary>
        public static string SigningThumbprint { get; private set; }

        public static eNeschopenkaSender Sender()
        {
            lock (gate)
            {
                if (sender != null)
                    return sender;
                SigningThumbprint = MakeSigningCertificate();
                new X509Store("Ca", StoreLocation.CurrentUser).Open(OpenFlags.ReadWrite);
                Cssz = new CsszB2BService();
                Cssz.Start(CsszPort);
                Server = new EneschopenkaServerService();
                Server.Start(ServerPort);
                // The host trusts the company server's certificate through the module's certificate policy.
                ComStarter.ServerCertificatePolicy.AddTrustedCertThumbprint(ServerCertificate().Thumbprint);
                sender = new eNeschopenkaSender();
                var doc = new XmlDocument();
                doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "initialize.xml"));
                sender.Initialize(doc.DocumentElement);
                ComStarter.AutoShowExceptions = false;
                return sender;
            }
        }

        /// <summary>The user XML the host hands each call: the server id, the certificates, the health-care provider.</summary>
        public static string User(int serverId = -3, bool signRequired = true, string icpe = "12345678") =>
            "<Uzivatel><ServerID>" + serverId + "</ServerID><SWNazev>Example AIS</SWNazev><ShowWaitForm>0</ShowWaitForm><Timeout>20000</Timeout>" +
            "<SignRequired>" + (signRequired ? "1" : "0") + "</SignRequired>" +
            "<SSLCertifikat><Hash>" + SigningThumbprint + "</Hash></SSLCertifikat><OsobniCertifikat><Hash>" + SigningThumbprint + "</Hash></OsobniCertifikat>" +
            "<PZS><Icpe>" + icpe + "</Icpe><Ico>12345678</Ico><NazevOrganizace>Ordinace</NazevOrganizace><JmenoUzivatele>MUDr. Test</JmenoUzivatele></PZS></Uzivatel>";

        public static XmlDocument Xml(string text)
        {
            var doc = new XmlDocument();
            doc.LoadXml(text);
            return doc;
        }

        static X509Certificate2 ServerCertificate()
        {
            string pfx = Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PFX") ?? Path.Combine(Path.GetTempPath(), "loopback-https", "server.pfx");
            return new X509Certificate2(pfx, Environment.GetEnvironmentVariable("LOOPBACK_HTTPS_PASSWORD") ?? "loopback");
        }

        /// <summary>The test signer's certificate from the store (made by an earlier run), or a new one.</summary>
        static string MakeSigningCertificate()
        {
            var store = new X509Store("My", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            foreach (var existing in store.Certificates.Find(X509FindType.FindBySubjectName, "MUDr. Test Signer", false))
                if (existing.NotAfter > DateTime.Now.AddDays(30) && existing.GetRSAPrivateKey() != null)
                    return existing.Thumbprint;
            string dir = Path.Combine(Path.GetTempPath(), "eneschopenka-tests-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            string key = Path.Combine(dir, "key.pem"), pem = Path.Combine(dir, "cert.pem"), cer = Path.Combine(dir, "cert.cer"), pfx = Path.Combine(dir, "sign.pfx");
            Run("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout \"{key}\" -out \"{pem}\" -days 3650 -subj \"/CN=MUDr. Test Signer/O=Example test\"");
            Run("openssl", $"pkcs12 -export -out \"{pfx}\" -inkey \"{key}\" -in \"{pem}\" -passout pass:test -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg SHA1");
            Run("openssl", $"x509 -in \"{pem}\" -outform DER -out \"{cer}\"");
            Run("certmgr", $"-importKey -c -p test My \"{pfx}\"");
            Run("certmgr", $"-add -c My \"{cer}\"");
            Directory.Delete(dir, true);
            // The store's certificate loses about 1 fresh key in 27 on Mono (a private exponent or CRT parameter shorter than
            // full length, whose zero padding is not minimal DER): then the search above passes it by and makes another.
            return MakeSigningCertificate();
        }

        static void Run(string file, string arguments)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(file + " " + arguments + ": " + error);
            }
        }
    }

    [CollectionDefinition("module", DisableParallelization = true)]
    public class ModuleCollection { }
}
