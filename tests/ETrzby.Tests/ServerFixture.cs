// Runs the eTrzby server as a user does (019's exe, mono ETrzbyServerService.exe -debug, from a sandbox folder with
// its shipped config pointed at the tax-portal stand-in and at the test sign-in stand-in, service on port 18500),
// starts the payment-terminal stand-in, and points the client module at the service through its own
// ETrzby.dll.config (Common_ServerPort). The client is driven through ComStarter as the native host drives it.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;
using LoopbackServers;
using Xunit;

namespace ETrzby.Tests
{
    public sealed class ServerFixture : IDisposable
    {
        public const int ServicePort = 18500;
        public const int PortalPort = 18501;
        public const int TerminalPort = 18505;
        public const string AisUrl = "sample://localhost/dentist32/dentist32_ostra";

        readonly Process process;
        readonly EetPortalService portal;
        readonly PaymentTerminalService terminal;
        public readonly string Sandbox;

        public ServerFixture()
        {
            string bin = FindProductBin();
            Sandbox = Path.Combine(Path.GetTempPath(), "etrzby-client-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Sandbox, "home", ".config"));
            foreach (var file in new[] { "ETrzbyServerService.exe", "ETrzbyServer.dll", "VALVIVEX.Tools.dll", "libmsi.so" })
                File.Copy(Path.Combine(bin, file), Path.Combine(Sandbox, file));
            File.Copy(TestAssemblyPath, Path.Combine(Sandbox, Path.GetFileName(TestAssemblyPath)));

            var config = new XmlDocument();
            config.Load(Path.Combine(bin, "ETrzbyServerService.exe.config"));
            var settings = (XmlElement)config.SelectSingleNode("/configuration/etrzbyServer");
            settings.SetAttribute("testPortalUrl", $"http://127.0.0.1:{PortalPort}/pg/eet/services/EETServiceSOAP/v4");
            settings.SetAttribute("portalUrl", $"http://127.0.0.1:{PortalPort}/eet/services/EETServiceSOAP/v4");
            // the SAMPLE tenant only: the other tenants' persistors and sign-ins are not copied into the sandbox
            foreach (XmlElement other in settings.SelectNodes("aisDefinitions/add[@aisType!='SAMPLE']"))
                other.ParentNode.RemoveChild(other);
            var sample = (XmlElement)settings.SelectSingleNode("aisDefinitions/add[@aisType='SAMPLE']");
            sample.SetAttribute("authProviderType", typeof(SampleSignIn).FullName + ", " + typeof(SampleSignIn).Assembly.GetName().Name);
            foreach (XmlAttribute address in config.SelectNodes("/configuration/system.serviceModel/services/service//@*[name()='address' or name()='baseAddress']"))
                address.Value = address.Value.Replace(":12397/", $":{ServicePort}/");
            config.Save(Path.Combine(Sandbox, "ETrzbyServerService.exe.config"));

            // the client module's own configuration, beside the module the tests load
            string clientConfig = typeof(ComStarter).Assembly.Location + ".config";
            var client = new XmlDocument();
            client.Load(clientConfig);
            ((XmlElement)client.SelectSingleNode("/configuration/appSettings/add[@key='Common_ServerPort']")).SetAttribute("value", ServicePort.ToString());
            client.Save(clientConfig);

            portal = new EetPortalService();
            portal.Start(PortalPort);
            terminal = new PaymentTerminalService();
            terminal.Start(TerminalPort);

            var start = new ProcessStartInfo("mono", "ETrzbyServerService.exe -debug")
            {
                WorkingDirectory = Sandbox,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(Sandbox, "home");
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Sandbox, "home", ".config");
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(Sandbox, "eventlog");
            process = Process.Start(start);
            var log = new StreamWriter(Path.Combine(Sandbox, "service.log")) { AutoFlush = true };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            Ui.Run(() => { }); // the tests' UI thread makes the process's first control (see Ui)

            var deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    using (var probe = new System.Net.Sockets.TcpClient())
                    {
                        probe.Connect("127.0.0.1", ServicePort);
                        break;
                    }
                }
                catch (Exception) when (DateTime.UtcNow < deadline && !process.HasExited)
                {
                    Thread.Sleep(500);
                }
            }
        }

        /// <summary>The initialize document as the host hands it, naming this server and the SAMPLE tenant.</summary>
        public static XmlElement InitializeDoc()
        {
            var doc = new XmlDocument();
            doc.LoadXml($"<initializeDoc><ServerName>127.0.0.1</ServerName><aisDb><aisType>SAMPLE</aisType><aisUrl>{AisUrl}</aisUrl></aisDb><asw><serial>TEST-1</serial></asw></initializeDoc>");
            return doc.DocumentElement;
        }

        /// <summary>A module started as the host starts it: Initialize, then Login of user 7.</summary>
        public static ComStarter LoggedIn()
        {
            var starter = new ComStarter { AutoResolveExceptions = false };
            starter.Initialize(InitializeDoc());
            starter.Login("7|pokladni");
            return starter;
        }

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
            terminal.Stop();
            try { Directory.Delete(Sandbox, true); } catch (Exception) { }
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }
}
