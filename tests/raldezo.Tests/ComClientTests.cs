using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Dialog;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> One host session (raldezo.ComClient, as the native host creates it) for the jobs that run through it. </summary>
    public sealed class HostSession : IDisposable
    {
        public readonly ComClient Client;

        public HostSession()
        {
            Server.Start();
            Client = new ComClient();
            using (var init = new MemoryStream(Encoding.UTF8.GetBytes(Server.InitXml("cache://host/A", "interaction").OuterXml)))
                Client.Init2XmlAsStream(init);
            for (int i = 0; i < 300 && Client.AisDbId == ""; i++)
                Thread.Sleep(100);
        }

        public void Dispose() => Client.Dispose();
    }

    public class ComClientTests : IClassFixture<HostSession>
    {
        readonly ComClient client;

        public ComClientTests(HostSession session) => client = session.Client;

        const string Email = "<email><template>t</template><recipient>pacient@example.org</recipient>"
            + "<subject>U3Viag==</subject><body>b</body><attachments><attachment><name>a.txt</name>"
            + "<content>YWhvag==</content></attachment></attachments></email>";

        [Fact]
        public void CreateModuleLoadsTheModuleAndHandsItTheTokenService()
        {
            valvivex.interaction.ComStarter.TokenService = null;
            var module = client.CreateModule("interaction", 0);
            Assert.IsType<valvivex.interaction.ComStarter>(module);
            Assert.IsType<Tokeny.TokenService>(valvivex.interaction.ComStarter.TokenService);
            // the same instance on the next call; a module that is not in bin/ gives none
            Assert.Same(module, client.CreateModule("interaction", 0));
            Assert.Null(client.CreateModule("nosuchmodule", 0));
        }

        [Fact]
        public void TokensAreRefusedWithoutALicence()
        {
            // SetLicence was not called: the licence check refuses before any request
            Assert.Equal(-1, client.DejTokenStr("<core><sapId>1000123</sapId></core>", out string info));
            Assert.Equal(-1, client.VyzadejTokenStr("<core><sapId>1000123</sapId></core>", out info));
            // validation asks the server, which knows no valid token
            Assert.Equal((int)valvivex.lib.Token.TokenStatus.Invalid, client.ValidujToken("eyJhbGciOiJub25lIn0.e30.", true));
        }

        [Fact]
        public void CustomerDataComesThroughTheApplicationServer()
        {
            Assert.Equal(0, client.NccCustomerDataStr("<data><filter>contact</filter><sapId>1000123</sapId></data>", out string output));
            Assert.Contains("<name>MUDr. Jana Nováková</name>", output);
            Assert.DoesNotContain("<licence>", output);
            // an unknown customer: the server's 404 becomes the error code and the error document
            Assert.Equal(404, client.NccCustomerDataStr("<data><sapId>999</sapId></data>", out output));
            Assert.Contains("999", output);
        }

        [Fact]
        public void SendEmailPostsTheMailWithItsAttachments()
        {
            Assert.Equal(0, client.SendEmailStr(Email));
            Assert.Equal(-22, client.SendEmailStr(Email.Replace("<recipient>pacient@example.org</recipient>", "")));
            // an attachment whose file is not there is refused, not sent empty
            Assert.Equal(-28, client.SendEmailStr(Email.Replace("<content>YWhvag==</content>", "<path>/nonexistent/a.txt</path>")));
        }

        [Fact]
        public void DownloadFileByPostedXmlPlainAndThroughXsl()
        {
            string xml = "<zprava><pacient>Jan Novák</pacient></zprava>";
            string xsl = "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\">"
                + "<xsl:template match=\"/zprava\"><lekarskaZprava><jmeno><xsl:value-of select=\"pacient\"/></jmeno></lekarskaZprava></xsl:template></xsl:stylesheet>";
            string plain = Path.GetTempFileName(), styled = Path.GetTempFileName();
            try
            {
                client.DownloadFileByPostedStream(0, "print/zprava", plain, Stream(xml));
                client.DownloadFileByXslTransPostedStream(0, "print/zprava", styled, Stream(xml), Stream(xsl));
                Assert.Equal("zprava\npacient: Jan Novák\n", File.ReadAllText(plain));
                Assert.Equal("lekarskaZprava\njmeno: Jan Novák\n", File.ReadAllText(styled));
            }
            finally
            {
                File.Delete(plain);
                File.Delete(styled);
            }
        }

        [Fact]
        public void AuditEventIsWrittenToTheEventLog()
        {
            string store = Path.Combine(Path.GetTempPath(), "raldezo-eventlog-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + store);
            try
            {
                client.AuditEvent("AuditFailure", "Zablokovani_uctu", "účet user7 zablokován");
                var entry = File.ReadAllText(Directory.GetFiles(Path.Combine(store, "Application")).Single());
                Assert.Contains("Source: CGMPCDR", entry);
                Assert.Contains("účet user7 zablokován", entry);
                // a type the host names wrongly writes nothing
                client.AuditEvent("Nothing", "Zablokovani_uctu", "x");
                Assert.Single(Directory.GetFiles(Path.Combine(store, "Application")));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
                if (Directory.Exists(store))
                    Directory.Delete(store, true);
            }
        }

        [Fact]
        public void VaultKeepsCredentialsForTheHoldersKey()
        {
            var generated = new MemoryStream();
            Assert.Equal(1, client.AlcatrazGenerate("heslo123", new UnmanagedStreamWrapper(generated)));
            string vault = Encoding.UTF8.GetString(generated.ToArray()).TrimStart('\ufeff');
            Assert.Contains("<EncryptedPrivateKey>", vault);
            Assert.NotEqual(1, client.AlcatrazLogin("spatne", Stream(vault)));
            Assert.Equal(1, client.AlcatrazLogin("heslo123", Stream(vault)));
            Assert.Equal(1, client.AlcatrazSaveCredential(0, "cssz.cz", "lekar1", "tajne"));
            string login = "", password = "";
            Assert.Equal(1, client.AlcatrazLoadCredential(0, "cssz.cz", ref login, ref password));
            Assert.Equal(("lekar1", "tajne"), (login, password));
            string targets = "";
            Assert.Equal(1, client.AlcatrazGetTargets(0, "zam1", Stream(vault), ref targets));
            Assert.Equal("cssz.cz", targets);
            Assert.Equal(1, client.AlcatrazDeleteCredential(0, "cssz.cz"));
            Assert.Equal(-1, client.AlcatrazLoadCredential(0, "cssz.cz", ref login, ref password));
        }

        [Fact]
        public void OpenPatientRequestsOfTheLocalListenerComeThroughTheMergedObservable()
        {
            // the socket half (wss to the server) is run by examples/Host/017/run.sh: Mono's websocket client checks the
            // server's certificate against Mono's trust store only
            var seen = new System.Collections.Concurrent.BlockingCollection<string>();
            using (((IObservable<string>)client.GetG2OpenPatientObs()).Subscribe(seen.Add))
            using (var web = new System.Net.WebClient())
            {
                // the local listener (medeviolocalserver=1 on its port): a request without the id is refused and gives nothing
                var refused = Assert.Throws<System.Net.WebException>(() => web.DownloadString("http://localhost:18522/ui/openrc"));
                Assert.Equal(System.Net.HttpStatusCode.BadRequest, ((System.Net.HttpWebResponse)refused.Response).StatusCode);
                Assert.Contains("8001011234", web.DownloadString("http://localhost:18522/ui/openrc?id=8001011234"));
                Assert.True(seen.TryTake(out string fromListener, 10000));
                Assert.Equal("8001011234", fromListener);
                Assert.Equal(0, seen.Count);
            }
            // the request leaves the host's settings as they were (the server's certificate that HTTPS downloads are checked against)
            Assert.NotNull(System.Configuration.ConfigurationManager.AppSettings["serverCertificate"]);
        }

        [Fact]
        public void TheLocalListenerServesOnAfterARequestFails()
        {
            string Get(string id)
            {
                var request = System.Net.WebRequest.Create("http://localhost:18522/ui/openrc?id=" + id);
                request.Timeout = 10000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            // a subscriber that fails ends only its own request
            using (((IObservable<string>)client.GetG2OpenPatientObs()).Subscribe(id => throw new InvalidOperationException(id)))
                Assert.DoesNotContain("8001011234", Get("8001011234"));
            Assert.Contains("8001015678", Get("8001015678"));
        }

        static UnmanagedStreamWrapper Stream(string text) => new UnmanagedStreamWrapper(new MemoryStream(Encoding.UTF8.GetBytes(text)));
    }
}
