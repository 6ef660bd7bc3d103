using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using PdfSharp.Pdf.IO;
using Xunit;

namespace DocumentServer.Tests
{
    /// <summary>The scanning jobs through the WIA stand-in: WIA_SCANNER names an image (flatbed) or a folder of pages (feeder).</summary>
    public class ScanningTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds-scan-" + Guid.NewGuid().ToString("N"));

        public ScanningTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", null);
            try { Directory.Delete(_dir, true); } catch { }
        }

        private string Page(string name, Color color)
        {
            string file = Path.Combine(_dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var bmp = new Bitmap(60, 85))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(color);
                bmp.Save(file, ImageFormat.Png);
            }
            return file;
        }

        [Fact]
        public void PickScanner_WithoutScanner_TellsTheUserAndSelectsNothing()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", null);
            var captions = new List<string>();
            var scanner = new WiaScanner();

            bool selected = Dialogs.Drive(() => scanner.SelectScanner(), Dialogs.Dismiss(captions));

            Assert.False(selected);
            Assert.True(scanner.IsNotSelected);
            Assert.Equal(new[] { "Volba skeneru" }, captions);
            Assert.Equal("", scanner.ToString());
        }

        [Fact]
        public void ScannerSettings_AreKeptOnTheDeviceItemAndDescribed()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.White));
            var scanner = new WiaScanner();
            Assert.True(scanner.SelectScanner());

            scanner.Dpi = 150;
            scanner.Intent = (int)WiaIntent.Shadow;
            scanner.PageFormat = (int)WiaPageSize.A5;
            scanner.Brightness = 20;

            Assert.Equal((int)WiaColorDepth.Shadow, scanner.ColorDepth);
            Assert.Equal("Obrázek ve stupních šedi, 150 Dpi, A5", scanner.Description);
            Assert.Equal(148, Math.Round(scanner.ViewRect.Width));
            Assert.Equal(20, scanner.Brightness);
            Assert.False(scanner.IsFeederReady);
            Assert.True(Dialogs.Drive(() => scanner.SetupDialog(), f => f.BeginInvoke(new Action(() => f.AcceptButton.PerformClick()))));
        }

        [Fact]
        public void PageFormat_LetterSetsAPageElevenInchesHigh()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.White));
            var scanner = new WiaScanner();
            Assert.True(scanner.SelectScanner());

            scanner.PageFormat = (int)WiaPageSize.Letter;

            Assert.Equal(279, Math.Round(scanner.ViewRect.Height));
        }

        [Fact]
        public void ScanOneImage_SavesAJpegWithDescriptionAndDate()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.Khaki));
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ScannAsImg("Skenování", null),
                Dialogs.Click("ScanBtn"), Dialogs.Type("Popiska", "faktura"), Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            Assert.True(File.Exists(doc.Path));
            using (var img = Image.FromFile(doc.Path)) Assert.Equal(ImageFormat.Jpeg.Guid, img.RawFormat.Guid);
            Assert.Equal("faktura", doc.Description);
            Assert.Equal(DateTime.Today, doc.DocumentDate);
        }

        [Fact]
        public void ScanPdf_TakesEveryPageTheFeederHolds()
        {
            for (int i = 1; i <= 3; i++) Page("feeder/p" + i + ".png", Color.FromArgb(40 * i, 90, 90));
            Environment.SetEnvironmentVariable("WIA_SCANNER", Path.Combine(_dir, "feeder"));
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ScannAsPdf("PDF", null), Dialogs.Click("ScanBtn"), Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            Assert.Equal(".pdf", doc.FileExtension);
            using (var pdf = PdfReader.Open(doc.Path, PdfDocumentOpenMode.ReadOnly)) Assert.Equal(3, pdf.PageCount);
        }

        [Fact]
        public void ScanPdf_OnAFlatbedEachScanAddsOnePage()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.White));
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ScannAsPdf("PDF", null),
                Dialogs.Click("ScanBtn"), Dialogs.Click("ScanBtn"), Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            using (var pdf = PdfReader.Open(doc.Path, PdfDocumentOpenMode.ReadOnly)) Assert.Equal(2, pdf.PageCount);
        }

        [Fact]
        public void ScanPdf_SavingNothingKeepsTheDialogOpen()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.White));
            var captions = new List<string>();
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ScannAsPdf("PDF", null),
                Dialogs.Click("SaveBtn"), Dialogs.Dismiss(captions), Dialogs.Click("CancelBtn"));

            Assert.False(ok);
            Assert.Equal(new[] { "Skenování dokumentů" }, captions);
        }

        [Fact]
        public void AcquireWizard_PreviewsTheAcquiredImage()
        {
            Environment.SetEnvironmentVariable("WIA_SCANNER", Page("flat.png", Color.SteelBlue));
            var doc = new Document();

            bool ok = Dialogs.Drive(() => doc.ScannAsImg("Pomocník", null), Dialogs.Click("WizardBtn"), Dialogs.Click("SaveBtn"));

            Assert.True(ok);
            using (var img = new Bitmap(doc.Path))
            {
                Color c = img.GetPixel(img.Width / 2, img.Height / 2);
                Assert.True(Math.Abs(c.B - Color.SteelBlue.B) < 20 && Math.Abs(c.R - Color.SteelBlue.R) < 20);
            }
        }
    }
}
