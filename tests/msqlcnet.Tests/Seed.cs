using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Xunit;

// The tests seed the (Mono) registry and the working folder: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace msqlcnet.Tests
{
    // An installed product as the configuration code finds it: the registry keys and doktor.ini
    // in the product folder (lower case: the file:// addresses are lower-cased).
    public sealed class Seed : IDisposable
    {
        public const string NisCode = "{DAE0BCBC-03F9-4D57-B35D-3EB401D9C551}";
        public const string NisSection = "PC DOKTOR NIS";
        public const string DcomClsid = "{C6F764F2-B3B9-11D3-A549-444553540000}";
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "msqlcnet-" + Guid.NewGuid().ToString("N")) + "/";
        readonly string oldCurrentDirectory = Environment.CurrentDirectory;

        // A registry of this test run's own (Mono keeps its registry in files), not the machine's.
        static Seed()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "msqlcnet-registry"));
        }

        public Seed()
        {
            Directory.CreateDirectory(Folder);
            Clear();
            using (var key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\SOLNENIX Ltd.\\" + NisSection + "\\SetupSettings"))
                key.SetValue("ApplicationPath", Folder);
        }

        public void Ini(string text)
        {
            File.WriteAllText(Folder + "doktor.ini", text, Encoding.GetEncoding(1250));
        }

        public void DcomServerRegistered()
        {
            Registry.ClassesRoot.CreateSubKey("CLSID\\" + DcomClsid + "\\LocalServer32").Close();
        }

        public void DcomServerHost(string host)
        {
            using (var key = Registry.ClassesRoot.CreateSubKey("AppID\\" + DcomClsid))
                key.SetValue("RemoteServerName", host);
        }

        // The working folder becomes the product folder, where relative (on Linux: UNC-looking) names resolve.
        public void WorkInFolder()
        {
            Environment.CurrentDirectory = Folder;
        }

        static void Clear()
        {
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE\\SOLNENIX Ltd.", false);
            Registry.LocalMachine.DeleteSubKeyTree("Software\\SOLNENIX LTD.", false);
            Registry.ClassesRoot.DeleteSubKeyTree("CLSID\\" + DcomClsid, false);
            Registry.ClassesRoot.DeleteSubKeyTree("AppID\\" + DcomClsid, false);
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldCurrentDirectory;
            Clear();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
