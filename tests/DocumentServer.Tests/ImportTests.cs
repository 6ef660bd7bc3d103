using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace DocumentServer.Tests
{
    /// <summary>Importing a document through an external program (ImporterForm) and from a file (ImportForm).</summary>
    public class ImportTests : IDisposable
    {
        private const string ProfileKey = @"SOFTWARE\NORTHWIND SOFT INC.\Activex\DocumentImporter\UnitTest";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds-import-" + Guid.NewGuid().ToString("N"));

        public ImportTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Registry.LocalMachine.DeleteSubKeyTree(ProfileKey, false); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }

        private string Image(string file)
        {
            using (var bmp = new Bitmap(40, 60))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Olive);
                bmp.Save(file, ImageFormat.Jpeg);
            }
            return file;
        }

        // The profile UnitTest: a program that leaves a page in the exchange folder, which it returns, auto-run.
        private string Profile()
        {
            string source = Image(Path.Combine(_dir, "page.jpg"));
            string exchange = Path.Combine(_dir, "exchange");
            Directory.CreateDirectory(exchange);
            string program = Path.Combine(_dir, "importer.sh");
            File.WriteAllText(program, "#!/bin/sh\ncp '" + source + "' '" + exchange + "/scan.jpg'\n");
            System.Diagnostics.Process.Start("chmod", "+x '" + program + "'").WaitForExit();
            string node = @"HKEY_LOCAL_MACHINE\" + ProfileKey;
            Registry.SetValue(node, "Program", program);
            Registry.SetValue(node, "Directory", exchange);
            Registry.SetValue(node, "Popiska", "Z programu");
            Registry.SetValue(node, "AutoRun", "True");
            return exchange;
        }

        [Fact]
        public void ExecImporter_RunsTheProgramAndTakesTheFileItLeaves()
        {
            string exchange = Profile();
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ExecImporter("Import", "UnitTest"), Dialogs.Wait, Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            Assert.Equal(Path.Combine(exchange, "scan.jpg"), doc.Path);
            Assert.Equal("Z programu", doc.Description);
        }

        [Fact]
        public void ExecImporter_AutoSave_ReturnsTheFileWithoutAClick()
        {
            string exchange = Profile();
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + ProfileKey, "AutoSave", "True");
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ExecImporter("Import", "UnitTest"));

            Assert.True(ok);
            Assert.Equal(Path.Combine(exchange, "scan.jpg"), doc.Path);
            Assert.Equal("Z programu", doc.Description);
        }

        [Fact]
        public void ImportFile_OffersTheFilteredFilesAndReturnsTheChosenOne()
        {
            Image(Path.Combine(_dir, "a.jpg"));
            File.WriteAllText(Path.Combine(_dir, "b.txt"), "poznámka");
            File.WriteAllText(Path.Combine(_dir, "c.doc"), "x");
            Directory.CreateDirectory(Path.Combine(_dir, "sub"));
            string[] offered = null;
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ImportFile("Import", "Dokumenty|*.jpg;*.txt|Vše|*.*", _dir),
                f =>
                {
                    var list = Dialogs.Field<ListBox>(f, "FilesList");
                    offered = new string[list.Items.Count];
                    list.Items.CopyTo(offered, 0);
                    list.SelectedItem = "b.txt";
                    Dialogs.Field<TextBox>(f, "Popiska").Text = "Poznámka";
                },
                Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            Assert.Equal(new[] { "[sub]", "a.jpg", "b.txt" }, offered);
            Assert.Equal(Path.Combine(_dir, "b.txt"), doc.Path);
            Assert.Equal("Poznámka", doc.Description);
        }

        [Fact]
        public void ImportFile_CancelLeavesTheDocumentEmpty()
        {
            var doc = new Document(Image(Path.Combine(_dir, "a.jpg")));

            bool ok = Dialogs.Drive(() => doc.ImportFile(null, null, _dir), Dialogs.Click("CancelBtn"));

            Assert.False(ok);
            Assert.Equal(DateTime.Today, doc.DocumentDate);
        }
    }
}
