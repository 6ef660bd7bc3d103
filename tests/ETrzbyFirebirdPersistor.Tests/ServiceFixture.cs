// Runs the server as a user does: 019's exe (mono ETrzbyServerService.exe -debug, its message box under the test's
// X display) from a sandbox folder with the product's files and its shipped config (the GALNOBEX AIS served by 007 + 001),
// pointed at the tax-portal stand-in (started in-process), and with its own home (certificate store, isolated storage).
// Calls go through a WCF client of 004's contract for the Firebird tenant, signed in as an AIS user.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using ETrzbyServer;
using ETrzbyServer.Tests;
using LoopbackServers;
using Xunit;

namespace ETrzbyFirebirdPersistor.Tests
{
    public sealed class ServiceFixture : IDisposable
    {
        public const int ServicePort = 18480;
        public const int PortalPort = 18481;
        public const string ContractHeader = "X-VALVIVEX-ETRZBY-CONTRACT-VERSION";

        static readonly string[] ProductFiles =
        {
            "ETrzbyServerService.exe", "ETrzbyServer.dll", "VALVIVEX.Tools.dll", "libmsi.so",
            "ETrzbyFirebirdPersistor.dll", "ETrzbyGalnobexAuth.dll", "ETrzbyDentistPersistor.dll",
            "FirebirdSql.Data.FirebirdClient.dll", "System.Threading.Tasks.Extensions.dll", "System.Runtime.CompilerServices.Unsafe.dll",
        };

        readonly EetPortalService portal;
        readonly string bin;
        Process process;
        public readonly string Sandbox;
        public string LogFile { get; private set; }

        public ServiceFixture()
        {
            bin = FindProductBin();
            Sandbox = Path.Combine(Path.GetTempPath(), "etrzby-firebird-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Sandbox, "home", ".config"));
            foreach (var file in ProductFiles)
                File.Copy(Path.Combine(bin, file), Path.Combine(Sandbox, file));

            var config = new XmlDocument();
            config.Load(Path.Combine(bin, "ETrzbyServerService.exe.config"));
            var settings = (XmlElement)config.SelectSingleNode("/configuration/etrzbyServer");
            settings.SetAttribute("testPortalUrl", $"http://127.0.0.1:{PortalPort}/pg/eet/services/EETServiceSOAP/v4");
            settings.SetAttribute("portalUrl", $"http://127.0.0.1:{PortalPort}/eet/services/EETServiceSOAP/v4");
            var endpoint = (XmlElement)config.SelectSingleNode("/configuration/system.serviceModel/services/service/endpoint");
            endpoint.SetAttribute("address", endpoint.GetAttribute("address").Replace(":12397/", $":{ServicePort}/"));
            config.Save(Path.Combine(Sandbox, "ETrzbyServerService.exe.config"));

            portal = new EetPortalService();
            portal.Start(PortalPort);
            Start();
        }

        /// <summary>Starts the service (again) and waits until it answers.</summary>
        public void Start()
        {
            LogFile = Path.Combine(Sandbox, "service-" + DateTime.UtcNow.Ticks + ".log");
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
                    Call(c => c.GetContractVersion(Context()));
                    break;
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !process.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>Stops the service process.</summary>
        public void Stop()
        {
            try { if (!process.HasExited) process.Kill(); process.WaitForExit(10000); } catch (Exception) { }
        }

        /// <summary>The isolated-storage file in which the Firebird persistor keeps the tenants it served, or null.</summary>
        public string TenantsHistoryFile() =>
            Directory.GetFiles(Path.Combine(Sandbox, "home"), "TenantsHistory.xml", SearchOption.AllDirectories).FirstOrDefault();

        readonly object signingLock = new object();
        readonly Dictionary<string, string> signingCertificates = new Dictionary<string, string>();

        /// <summary>
        /// Imports a signing certificate for each EIC (once, its subject being certificateEic or the EIC) and sets the
        /// server configuration to one rule per EIC, as the client's configuration screen does. Gives its thumbprint.
        /// </summary>
        public string EnsureSigningRule(string eic, string certificateEic = null)
        {
            lock (signingLock)
            {
                if (signingCertificates.TryGetValue(eic, out var known))
                    return known;

                var pfx = TestCertificates.CreatePkcs12(certificateEic ?? eic, "sign-pwd");
                var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(pfx, "sign-pwd");
                Call(c => c.ImportCertificate(Context(), pfx, TestCertificates.ObfuscatePassword("sign-pwd")));
                signingCertificates[eic] = certificate.Thumbprint;
                SetRules();
                return certificate.Thumbprint;
            }
        }

        /// <summary>Sets the server configuration to one rule per EIC that has a signing certificate.</summary>
        public void SetRules()
        {
            lock (signingLock)
            {
                var configuration = Call(c => c.GetServerConfiguration(Context()));
                var rules = new List<CertificateAssignmentRuleType>();
                foreach (var pair in signingCertificates)
                {
                    var c = Array.Find(Call(x => x.LoadServerCertificates(Context(), new CertificateFilterType { Thumbprint = pair.Value })), d => true);
                    rules.Add(new CertificateAssignmentRuleType
                    {
                        eic_popl = pair.Key,
                        Certificate = new CertificateInfoType { Thumbprint = c.Thumbprint, Issuer = c.Issuer, SerialNumber = c.SerialNumber, Subject = c.Subject, NotAfter = c.NotAfter, FriendlyName = c.FriendlyName },
                    });
                }
                configuration.CertificateRules = rules.ToArray();
                Call(c => c.SetServerConfiguration(Context(), configuration));
            }
        }

        static int nextCashDesk = Environment.TickCount & 0xFFFF;

        /// <summary>A valid sale on a cash desk no other sale uses.</summary>
        public static TrzbaType NewSale(string eic, bool testPortal = true)
        {
            int desk = Interlocked.Increment(ref nextCashDesk);
            return new TrzbaType
            {
                GUID = Guid.NewGuid(),
                eic_popl = eic,
                id_jednotky = 1000 + desk,
                id_pokl = "Pokl-" + desk,
                porad_cis = "A-" + desk,
                dat_trzby = DateTime.Now.AddMinutes(-1).AddSeconds(-desk % 1000),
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

        /// <summary>Calls the service for the Firebird tenant as the AIS user, sending the client-contract version header.</summary>
        public T Call<T>(Func<IETrzbyWebService, T> call, string user = FirebirdServer.User, string password = FirebirdServer.Password)
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.TransportCredentialOnly) { MaxReceivedMessageSize = 10 * 1024 * 1024 };
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromSeconds(60);
            var address = $"http://127.0.0.1:{ServicePort}/etrzby/etrzby-1?AisType={FirebirdServer.AisType}&AisUrl={Uri.EscapeDataString(FirebirdServer.AisUrl)}";
            var factory = new ChannelFactory<IETrzbyWebService>(binding, new EndpointAddress(address));
            factory.Credentials.UserName.UserName = user;
            factory.Credentials.UserName.Password = password;
            var channel = factory.CreateChannel();
            try
            {
                using (new OperationContextScope((IContextChannel)channel))
                {
                    var http = new HttpRequestMessageProperty();
                    http.Headers[ContractHeader] = "5";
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

        public void Call(Action<IETrzbyWebService> call, string user = FirebirdServer.User, string password = FirebirdServer.Password) =>
            Call<object>(c => { call(c); return null; }, user, password);

        static string FindProductBin()
        {
            for (var dir = new DirectoryInfo(Path.GetDirectoryName(new Uri(typeof(ServiceFixture).Assembly.CodeBase).LocalPath)); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "Backend.sln")))
                    return Path.Combine(dir.FullName, "bin");
            throw new DirectoryNotFoundException("The product bin/ (beside Backend.sln) was not found");
        }

        public void Dispose()
        {
            Stop();
            portal.Stop();
            try { Directory.Delete(Sandbox, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
