// Runs the server as a user does: 019's exe (mono ETrzbyServerService.exe -debug, its message box under the test's
// X display) from a sandbox folder with the product's files, its shipped config pointed at the tax-portal stand-in
// (started in-process) and at the test sign-in stand-in, and its own home (certificate store). Calls go through a
// WCF client of 004's contract, as the program's client does.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using LoopbackServers;
using Xunit;

namespace ETrzbyServer.Tests
{
    public sealed class ServerFixture : IDisposable
    {
        public const int ServicePort = 18401;
        public const int PortalPort = 18402;
        public const string AisUrl = "sample://localhost/dentist32/dentist32_ostra";
        public const string ContractHeader = "X-VALVIVEX-ETRZBY-CONTRACT-VERSION";

        readonly Process process;
        readonly EetPortalService portal;
        public readonly string Sandbox;
        public readonly string LogFile;

        public ServerFixture()
        {
            string bin = FindProductBin();
            Sandbox = Path.Combine(Path.GetTempPath(), "etrzby-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Sandbox, "home", ".config"));
            foreach (var file in new[] { "ETrzbyServerService.exe", "ETrzbyServer.dll", "VALVIVEX.Tools.dll", "libmsi.so", "ETrzbyFirebirdPersistor.dll", "ETrzbyGalnobexAuth.dll", "ETrzbyDentistPersistor.dll", "FirebirdSql.Data.FirebirdClient.dll", "System.Threading.Tasks.Extensions.dll", "System.Runtime.CompilerServices.Unsafe.dll" })
                File.Copy(Path.Combine(bin, file), Path.Combine(Sandbox, file));
            File.Copy(TestAssemblyPath, Path.Combine(Sandbox, Path.GetFileName(TestAssemblyPath)));

            var config = new XmlDocument();
            config.Load(Path.Combine(bin, "ETrzbyServerService.exe.config"));
            var settings = (XmlElement)config.SelectSingleNode("/configuration/etrzbyServer");
            settings.SetAttribute("testPortalUrl", $"http://127.0.0.1:{PortalPort}/pg/eet/services/EETServiceSOAP/v4");
            settings.SetAttribute("portalUrl", $"http://127.0.0.1:{PortalPort}/eet/services/EETServiceSOAP/v4");
            var sample = (XmlElement)settings.SelectSingleNode("aisDefinitions/add[@aisType='SAMPLE']");
            sample.SetAttribute("authProviderType", typeof(SampleSignIn).AssemblyQualifiedName.Split(',')[0] + ", " + typeof(SampleSignIn).Assembly.GetName().Name);
            foreach (XmlAttribute address in config.SelectNodes("/configuration/system.serviceModel/services/service//@*[name()='address' or name()='baseAddress']"))
                address.Value = address.Value.Replace(":12397/", $":{ServicePort}/");
            config.Save(Path.Combine(Sandbox, "ETrzbyServerService.exe.config"));

            portal = new EetPortalService();
            portal.Start(PortalPort);

            LogFile = Path.Combine(Sandbox, "service.log");
            var start = new ProcessStartInfo("mono", "ETrzbyServerService.exe -debug")
            {
                WorkingDirectory = Sandbox,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(Sandbox, "home");
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Sandbox, "home", ".config");
            start.EnvironmentVariables["MONO_TRACE_LISTENER"] = "Console.Out";
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Sandbox, "eventlog");
            process = Process.Start(start);
            var log = new StreamWriter(LogFile) { AutoFlush = true };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    Call("clerk", c => c.GetContractVersion(Context()));
                    break;
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !process.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        readonly object signingLock = new object();
        readonly System.Collections.Generic.Dictionary<string, string> signingCertificates = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// Imports a signing certificate for each EIC (once) and sets the server configuration to one rule per EIC,
        /// as the client's configuration screen does. Gives the EIC's certificate thumbprint.
        /// </summary>
        public string EnsureSigningRule(string eic, string certificateEic = null)
        {
            lock (signingLock)
            {
                if (signingCertificates.TryGetValue(eic, out var known))
                    return known;

                var pfx = TestCertificates.CreatePkcs12(certificateEic ?? eic, "sign-pwd");
                var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx, "sign-pwd");
                Call("admin", c => c.ImportCertificate(Context(), pfx, TestCertificates.ObfuscatePassword("sign-pwd")));
                signingCertificates[eic] = certificate.Thumbprint;

                var configuration = Call("admin", c => c.GetServerConfiguration(Context()));
                var rules = new System.Collections.Generic.List<CertificateAssignmentRuleType>();
                foreach (var pair in signingCertificates)
                {
                    var c = Array.Find(Call("admin", x => x.LoadServerCertificates(Context(), new CertificateFilterType { Thumbprint = pair.Value })), d => true);
                    rules.Add(new CertificateAssignmentRuleType
                    {
                        eic_popl = pair.Key,
                        Certificate = new CertificateInfoType { Thumbprint = c.Thumbprint, Issuer = c.Issuer, SerialNumber = c.SerialNumber, Subject = c.Subject, NotAfter = c.NotAfter, FriendlyName = c.FriendlyName },
                    });
                }
                configuration.CertificateRules = rules.ToArray();
                Call("admin", c => c.SetServerConfiguration(Context(), configuration));
                return certificate.Thumbprint;
            }
        }

        static int nextCashDesk;

        /// <summary>A valid sale on a cash desk no other sale uses.</summary>
        public static TrzbaType NewSale(string eic, bool testPortal = true)
        {
            int desk = Interlocked.Increment(ref nextCashDesk);
            return new TrzbaType
            {
                GUID = Guid.NewGuid(),
                eic_popl = eic,
                id_jednotky = 500 + desk,
                id_pokl = "Pokl-" + desk,
                porad_cis = "A-" + desk,
                dat_trzby = DateTime.Now.AddMinutes(-desk),
                celk_trzba = 123.456m,
                UseTestPortal = testPortal,
            };
        }

        public static CallContextType Context() => new CallContextType { ClientMachineName = "pc-test" };

        public string ServiceLog
        {
            get
            {
                using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>Calls the service as the user, sending the client-contract version header.</summary>
        public T Call<T>(string user, Func<IETrzbyWebService, T> call, int contractVersion = 5)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 10 * 1024 * 1024 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromSeconds(60);
            var address = $"http://127.0.0.1:{ServicePort}/etrzby/etrzby-1?AisType=SAMPLE&AisUrl={Uri.EscapeDataString(AisUrl)}";
            var factory = new ChannelFactory<IETrzbyWebService>(binding, new EndpointAddress(address));
            factory.Credentials.UserName.UserName = user;
            factory.Credentials.UserName.Password = user + "-pwd";
            var channel = factory.CreateChannel();
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    var http = new HttpRequestMessageProperty();
                    http.Headers[ContractHeader] = contractVersion.ToString();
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

        public void Call(string user, Action<IETrzbyWebService> call, int contractVersion = 5) =>
            Call<object>(user, c => { call(c); return null; }, contractVersion);

        /// <summary>The test assembly where it was built (not its shadow copy).</summary>
        static string TestAssemblyPath => new Uri(typeof(ServerFixture).Assembly.CodeBase).LocalPath;

        static string FindProductBin()
        {
            for (var dir = new DirectoryInfo(Path.GetDirectoryName(TestAssemblyPath)); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
                    return Path.Combine(dir.FullName, "bin");
            throw new DirectoryNotFoundException("The product bin/ (beside Backend.sln) was not found");
        }

        public void Dispose()
        {
            try { if (!process.HasExited) process.Kill(); process.WaitForExit(10000); } catch (Exception) { }
            portal.Stop();
            try { Directory.Delete(Sandbox, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
