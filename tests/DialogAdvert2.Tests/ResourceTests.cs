using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dialog.Advert2;
using Dialog.Advert2.DocumentViewerBase;
using Xunit;

namespace DialogAdvert2.Tests
{
    public class ResourceTests : IDisposable
    {
        readonly AdvertDb db = new AdvertDb();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void ResourceServerListsAndReadsFiles()
        {
            using (var srv = new DbResServer(db.Folder))
            {
                Assert.Equal(new[] { "ACME", "OTHER" }, srv.GetCompList());
                Assert.Equal(new[] { "acme_banner.xml" }, srv.GetBannerList("acme"));
                Assert.Equal(new[] { "acme_banner.xml", "other_promo.xml" }, srv.GetBannerList("*** Všechny firmy ***"));
                Assert.Equal("acme", srv.GetDefFile("ACME_banner.xml").DocumentElement.GetAttribute("company"));
                using (var bmp = srv.GetBitmap("acme_banner"))
                    Assert.Equal(780, bmp.Width);
                Assert.Null(srv.GetBitmap("missing"));
                string file = srv.PrepInfoFile("leaflet.htm", new ResourceServer());
                Assert.Contains("Leaflet", File.ReadAllText(file));
                File.Delete(file);
                Assert.Equal("", srv.PrepInfoFile("missing.htm", new ResourceServer()));
                Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "DialogAdvert2", "missing.htm")));
            }
        }

        [Fact]
        public void ExtractsBannerFilesAndDeletesThemOnDispose()
        {
            string path;
            string[] files;
            using (var tools = new BannerTools(db.Folder) { ButtonsExtract = true })
            {
                path = tools.ExtractFiles("acme_banner.xml");
                files = Directory.GetFiles(path).Select(Path.GetFileName).OrderBy(f => f).ToArray();
                Assert.Equal("", tools.ExtractFiles("none.xml"));
            }
            Assert.Equal(new[] { "acme_banner.png", "acme_banner.xml", "leaflet.htm", "order" }, files);
            // Dispose deletes what was written, the empty file of "order" (it has no row) too.
            Assert.Empty(Directory.GetFiles(path));
            ResourceServer.ClearTempPath(path);
        }

        [Fact]
        public void ExtractMaskSelectsFilesAndEmptiesFolderFirst()
        {
            using (var tools = new BannerTools(db.Folder) { EmptyTrashCanOnDispose = false })
            {
                string path = tools.ExtractFiles("acme_banner.xml");
                File.WriteAllText(Path.Combine(path, "stale.txt"), "x");
                tools.ButtonsExtract = true;
                tools.ExtractFiles("acme_banner.xml", "*.htm");
                Assert.Equal(new[] { "acme_banner.xml", "leaflet.htm" }, Directory.GetFiles(path).Select(Path.GetFileName).OrderBy(f => f).ToArray());
                ResourceServer.ClearTempPath(path);
            }
        }

        [Fact]
        public void ViewerKeepsItsWindowBounds()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            string file = Path.Combine(Path.GetTempPath(), "advert2-viewer-" + Guid.NewGuid().ToString("N") + ".htm");
            File.WriteAllText(file, "<html><body>x</body></html>");
            try
            {
                using (var viewer = new DocumentViewer(file))
                {
                    viewer.StartPosition = FormStartPosition.Manual;
                    viewer.Show();
                    viewer.Bounds = new System.Drawing.Rectangle(30, 40, 700, 500);
                    Application.DoEvents();
                    viewer.Close();
                }
                var prefs = new Preferences("DocumentViewer.xml", true);
                Assert.Equal("30;40;700;500", prefs["DocumentViewer", "RelativeBounds"]);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
