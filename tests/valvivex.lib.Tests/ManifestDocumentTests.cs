using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using cgmbackup;
using Xunit;

namespace valvivex.lib.Tests
{
    /// <summary>
    /// Makes small .7z archives with the 7z program (Debian p7zip-full) and reads their manifest.
    /// </summary>
    public class ManifestDocumentTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "valvivex.lib.Tests." + Guid.NewGuid().ToString("N"));

        public ManifestDocumentTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        string Archive(string name, string entry, string text)
        {
            File.WriteAllText(Path.Combine(folder, entry), text);
            string archive = Path.Combine(folder, name);
            var start = new ProcessStartInfo("7z", "a -t7z \"" + archive + "\" \"" + entry + "\"")
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
            return archive;
        }

        [Fact]
        public void Create_ReadsTheManifestOfTheArchive()
        {
            string archive = Archive("backup.7z", "manifest",
                "<manifest backupType=\"Database\" dbid=\"3f2504e0-4f89-11d3-9a0c-0305e82c3301\">" +
                "<database name=\"amb\" aisType=\"AMICUS\" aisUrl=\"amicus://server/amb\"/></manifest>");

            var document = new ValvivexContainer().Resolve<IManifestDocumentFactory>().Create(archive);

            Assert.Equal("Database", document.Doc.DocumentElement.GetAttribute("backupType"));
            Assert.Equal(new[] { "amb" }, document.DbNames.ToArray());
            var ais = document.GetManifestForDbName("amb");
            Assert.Equal("AMICUS", ais.AisType);
            Assert.Equal("amicus://server/amb", ais.AisUrl.OriginalString);
        }

        [Fact]
        public void Create_RefusesAnArchiveWithoutManifest()
        {
            string archive = Archive("other.7z", "data.txt", "no manifest here");
            Assert.Throws<InvalidDataException>(() => new ManifestDocumentFactory().Create(archive));
        }
    }
}
