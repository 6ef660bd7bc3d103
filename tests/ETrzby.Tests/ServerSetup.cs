// Sets up the server side that a sale needs, as an administrator does it once on the server configuration screen:
// imports a self-signed signing certificate for the EIC (made with openssl) and adds a rule that assigns it.
// Public and static so that examples/Host can run it too: Host.exe ETrzby.Tests ETrzby.Tests.ServerSetup EnsureSigningRule <eic> <port>.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ETrzbyServer;

namespace ETrzby.Tests
{
    public static class ServerSetup
    {
        static readonly System.Collections.Generic.Dictionary<string, CertificateAssignmentRuleType> rules = new System.Collections.Generic.Dictionary<string, CertificateAssignmentRuleType>();

        /// <summary>Imports a certificate made out to certificateEic (default: the EIC) and assigns it to the EIC's sales.</summary>
        public static string EnsureSigningRule(string eic, int port, string certificateEic = null)
        {
            byte[] pfx = CreatePkcs12(certificateEic ?? eic, "sign-pwd");
            var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx, "sign-pwd");
            return Call(port, service =>
            {
                var context = new CallContextType { ClientMachineName = Environment.MachineName };
                service.ImportCertificate(context, pfx, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("sign-pwd")));
                var c = service.LoadServerCertificates(context, new CertificateFilterType { Thumbprint = certificate.Thumbprint }).First();
                var configuration = service.GetServerConfiguration(context);
                // the rule set of this test server is the rules set here (the sample tenant's own rules name certificates that this store lacks)
                rules[eic] = new CertificateAssignmentRuleType
                {
                    eic_popl = eic,
                    Certificate = new CertificateInfoType { Thumbprint = c.Thumbprint, Issuer = c.Issuer, SerialNumber = c.SerialNumber, Subject = c.Subject, NotAfter = c.NotAfter, FriendlyName = c.FriendlyName },
                };
                configuration.CertificateRules = rules.Values.ToArray();
                service.SetServerConfiguration(context, configuration);
                return certificate.Thumbprint;
            });
        }

        static T Call<T>(int port, Func<IETrzbyWebService, T> call)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 10 * 1024 * 1024 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            var address = $"http://127.0.0.1:{port}/etrzby/etrzby-1?AisType=SAMPLE&AisUrl={Uri.EscapeDataString(ServerFixture.AisUrl)}";
            var factory = new ChannelFactory<IETrzbyWebService>(binding, new EndpointAddress(address));
            factory.Credentials.UserName.UserName = "7";
            factory.Credentials.UserName.Password = "NoneShallPass";
            var channel = factory.CreateChannel();
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    var http = new HttpRequestMessageProperty();
                    http.Headers["X-VALVIVEX-ETRZBY-CONTRACT-VERSION"] = "5";
                    OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = http;
                    return call(channel);
                }
            }
            finally
            {
                try { ((IClientChannel)channel).Close(); } catch (Exception) { ((IClientChannel)channel).Abort(); }
                try { factory.Close(); } catch (Exception) { factory.Abort(); }
            }
        }

        /// <summary>A self-signed signing certificate for the EIC as PKCS#12 (3DES/SHA-1, the form Mono reads).</summary>
        public static byte[] CreatePkcs12(string eic, string password)
        {
            string dir = Path.Combine(Path.GetTempPath(), "etrzby-cert-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                OpenSsl(dir, $"req -x509 -newkey rsa:2048 -nodes -sha256 -keyout key.pem -out cert.pem -days 30 -subj /C=CZ/CN={eic} -addext keyUsage=critical,digitalSignature,nonRepudiation");
                OpenSsl(dir, $"pkcs12 -export -inkey key.pem -in cert.pem -out cert.p12 -passout pass:{password} -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                return File.ReadAllBytes(Path.Combine(dir, "cert.p12"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        static void OpenSsl(string dir, string arguments)
        {
            var start = new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("openssl " + arguments + ": " + output);
            }
        }
    }
}
