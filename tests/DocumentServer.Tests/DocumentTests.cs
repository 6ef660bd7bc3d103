using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Shell;
using Xunit;

namespace DocumentServer.Tests
{
    /// <summary>Document's file operations and label rules, ShellInfo's file information and the shell list control.</summary>
    public class DocumentTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds-doc-" + Guid.NewGuid().ToString("N"));

        public DocumentTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch { }
        }

        private string Picture(string name, ImageFormat format)
        {
            string file = Path.Combine(_dir, name);
            using (var bmp = new Bitmap(30, 40))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.Teal);
                bmp.Save(file, format);
            }
            return file;
        }

        [Fact]
        public void FileOperations_CopyMoveConvertAndDelete()
        {
            var doc = new Document();
            Assert.True(doc.Init(Picture("a.png", ImageFormat.Png)));
            string copy = Path.Combine(_dir, "copy.png"), moved = Path.Combine(_dir, "moved.png"), jpg = Path.Combine(_dir, "a.jpg");

            Assert.True(doc.CopyFile(copy));
            Assert.True(doc.MoveFile(moved));
            Assert.True(doc.ConvertImgToJpg(moved, jpg));
            Assert.False(doc.ConvertImgToJpg(Path.Combine(_dir, "missing.png"), jpg));

            Assert.True(File.Exists(copy));
            Assert.False(File.Exists(Path.Combine(_dir, "a.png")));
            Assert.Equal(moved, doc.Path);
            using (var img = Image.FromFile(jpg)) Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
            Assert.True(doc.DeleteFile());
            Assert.False(File.Exists(moved));
            Assert.False(doc.DeleteFile());
        }

        [Fact]
        public void Label_PrefixesADateThatIsNotToday()
        {
            var doc = new Document(Picture("scan.png", ImageFormat.Png)) { Description = "Smlouva" };

            doc.DocumentDate = new DateTime(2026, 1, 15);
            Assert.Equal("15.01.2026 Smlouva", doc.Label);

            doc.DocumentDate = DateTime.Today;
            Assert.Equal("Smlouva", doc.Label);
        }

        [Fact]
        public void Description_FallsBackToTheSubjectThenTheFileName()
        {
            var doc = new Document(Picture("scan.png", ImageFormat.Png));
            Assert.Equal("scan.png", doc.Description);

            doc.FileSubject = "Předmět";
            Assert.Equal("Předmět", doc.Description);
            Assert.Equal("Předmět", doc.Label);

            doc.Description = "";
            Assert.Equal("Předmět", doc.Description);
        }

        [Fact]
        public void DocumentDate_IsTheFilesCreationDateUntilSet()
        {
            var doc = new Document(Picture("scan.png", ImageFormat.Png));
            Assert.Equal(doc.FileDateCreated, doc.DocumentDate);

            var copy = new Document(doc);
            Assert.Equal(doc.Path, copy.Path);
            Assert.True(copy == doc);
        }

        [Fact]
        public void ShellInfo_ReadsTheFileAndItsThumbnail()
        {
            string png = Picture("scan.png", ImageFormat.Png);
            File.SetLastWriteTime(png, new DateTime(2025, 3, 4, 5, 6, 7));
            var info = new ShellInfo(png);
            info.FileAuthor = "Novák";

            Assert.True(info.IsValid && info.IsFile && !info.IsFolder);
            Assert.Equal("scan.png", info.Name);
            Assert.Equal(_dir, info.Parent);
            Assert.Equal("Novák", new ShellInfo(png).FileAuthor);
            Assert.Equal(new DateTime(2025, 3, 4, 5, 6, 7), info.FileDateModified);
            Assert.Equal(30, info.Thumbnail.Width);
            Assert.NotNull(info.Icon);
            Assert.False(new ShellInfo(Path.Combine(_dir, "missing.png")).IsValid);
        }

        [Fact]
        public void ShellInfo_IsOneSetKeyPerFileAndAMissingPdfHasNoThumbnail()
        {
            string png = Picture("scan.png", ImageFormat.Png);
            Assert.True(new System.Collections.Generic.HashSet<ShellInfo> { new ShellInfo(png) }.Contains(new ShellInfo(png)));
            Assert.Null(new ShellInfo(Path.Combine(_dir, "missing.pdf")).Thumbnail);
        }

        [Fact]
        public void ShellInfo_RendersTheFirstPdfPageAsThumbnail()
        {
            var pdf = new PdfSharp.Pdf.PdfDocument();
            pdf.AddPage();
            string file = Path.Combine(_dir, "doc.pdf");
            pdf.Save(file);

            Image thumbnail = new ShellInfo(file).Thumbnail;

            Assert.NotNull(thumbnail);
            Assert.True(thumbnail.Height > thumbnail.Width);
        }

        [Fact]
        public void ShellListView_ListsDesktopComputerAndNetwork()
        {
            using (var form = new Form())
            {
                var list = new DocumentServer.Import._ShellListView();
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();

                Assert.Equal(new[] { "Desktop", "Computer", "Network" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Assert.Equal("/", ((ShellInfo)list.Items[1].Tag).Path);
                Assert.Equal(new ShellInfo(KnownFolders.Desktop).Path, list.Path);
                list.Navigate(_dir);
                Assert.Equal(4, list.Items.Count);
                Assert.Equal(_dir, list.Path);
            }
        }
    }
}
