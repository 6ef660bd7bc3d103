using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using Dialog.Advert2;
using Xunit;

namespace DialogAdvert2.Tests
{
    // The banner control as the host drives it: a window holding it, CreateBanner, then clicks and calls.
    public class BannerControlTests : IDisposable
    {
        readonly AdvertDb db = new AdvertDb();
        readonly Form window = new Form();
        readonly BannerControl banner = new BannerControl { Size = new Size(780, 60) };
        readonly List<string> events = new List<string>();

        public BannerControlTests()
        {
            window.Controls.Add(banner);
            window.Show();
            banner.ButtonClick += s => events.Add(s);
            banner.AdvertDbFolder = db.Folder;
        }

        public void Dispose()
        {
            window.Dispose();
            db.Dispose();
        }

        void Mouse(string name, int x, int y)
        {
            typeof(BannerControl).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(banner, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        [Fact]
        public void ShowsBannerAndReportsItsState()
        {
            banner.CreateBanner("ACME_Banner.xml", "abc", null);
            Assert.Equal("acme_banner.xml|abc", banner.GetParams());
            banner.OfflineMode = false;
            banner.PushButton("PIL");
            Assert.Equal(new[] { "PIL|acme_banner.xml|https://www.example.org/pil|abc" }, events);
        }

        [Fact]
        public void PushButtonIsSilentOfflineAndForUnlistedTypes()
        {
            banner.CreateBanner("acme_banner.xml", "", null);
            banner.PushButton("PIL");       // offline by default
            banner.OfflineMode = false;
            banner.PushButton("WEB");       // not a type PushButton serves
            banner.PushButton("SPEC");      // no such button in the definition
            Assert.Empty(events);
        }

        [Fact]
        public void ClickOnButtonRaisesHostEventAndMissesOutsideIt()
        {
            banner.CreateBanner("acme_banner.xml", "", null);
            // WEB is the third button from the right: x 639..681, y 9..51.
            Mouse("OnMouseDown", 660, 30);
            Mouse("OnMouseUp", 660, 30);
            Mouse("OnMouseDown", 660, 30);
            Mouse("OnMouseUp", 600, 30);    // released beside the button: no click
            Mouse("OnMouseDown", 300, 30);  // not on a button
            Mouse("OnMouseUp", 300, 30);
            Assert.Equal(new[] { "WEB|acme_banner.xml|order|" }, events);
        }

        [Fact]
        public void TallerBannerScalesButtonsByHeightOverSixty()
        {
            banner.Size = new Size(1560, 120);
            banner.CreateBanner("acme_banner.xml", "", null);
            // Twice the size: WEB at x 1278..1362, y 18..102; its unscaled place is no longer a button.
            Mouse("OnMouseDown", 660, 30);
            Mouse("OnMouseUp", 660, 30);
            Mouse("OnMouseDown", 1300, 60);
            Mouse("OnMouseUp", 1300, 60);
            Assert.Equal(new[] { "WEB|acme_banner.xml|order|" }, events);
        }

        [Fact]
        public void DrawTextTakesTextZonesFromStreamOnlyAfterCreateBanner()
        {
            var xml = "<banner><textDefinition><textValue name='headline'> New text </textValue></textDefinition></banner>";
            Assert.Throws<ArgumentNullException>(() => banner.DrawText(new MemoryIStream(xml)));
            banner.CreateBanner("acme_banner.xml", "", new MemoryIStream(xml));
            banner.DrawText(new MemoryIStream(xml));
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            var par = new TextPar(doc.DocumentElement);
            Assert.Equal("New text", par.GetTextValueForZone("headline"));
            Assert.Null(par.GetTextValueForZone("logo"));
        }

        [Fact]
        public void AttachmentButtonOpensViewerAndDeletesTheFileAfterwards()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            string shown = null, title = null;
            EventHandler idle = (s, e) =>
            {
                var viewer = Application.OpenForms.OfType<DocumentViewer>().FirstOrDefault();
                if (viewer == null || !viewer.Visible)
                    return;
                var web = viewer.Controls["webBrowser1"];
                shown = Directory.GetFiles(Path.Combine(Path.GetTempPath(), "DialogAdvert2"), "leaflet.htm").FirstOrDefault();
                title = (string)web.GetType().GetMethod("GetElementInnerTextById").Invoke(web, new object[] { "title" });
                viewer.Close();
            };
            Application.Idle += idle;
            try
            {
                banner.CreateBanner("acme_banner.xml", "", null);
                banner.PushButton("SPC");
            }
            finally
            {
                Application.Idle -= idle;
            }
            Assert.NotNull(shown);
            Assert.Equal("Leaflet", title);
            Assert.False(File.Exists(shown));
            Assert.Empty(events);   // offline: the shown attachment counts as handled
        }

        // A COM IStream over a string, as the host hands one in.
        sealed class MemoryIStream : IStream
        {
            readonly MemoryStream inner;
            public MemoryIStream(string text) { inner = new MemoryStream(Encoding.UTF8.GetBytes(text)); }
            public void Read(byte[] pv, int cb, IntPtr pcbRead)
            {
                int n = inner.Read(pv, 0, cb);
                if (pcbRead != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt32(pcbRead, n);
            }
            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { inner.Write(pv, 0, cb); }
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition)
            {
                long p = inner.Seek(dlibMove, (SeekOrigin)dwOrigin);
                if (plibNewPosition != IntPtr.Zero) System.Runtime.InteropServices.Marshal.WriteInt64(plibNewPosition, p);
            }
            public void SetSize(long libNewSize) { inner.SetLength(libNewSize); }
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) { throw new NotSupportedException(); }
            public void Commit(int grfCommitFlags) { }
            public void Revert() { }
            public void LockRegion(long libOffset, long cb, int dwLockType) { }
            public void UnlockRegion(long libOffset, long cb, int dwLockType) { }
            public void Stat(out STATSTG pstatstg, int grfStatFlag) { pstatstg = new STATSTG { cbSize = inner.Length }; }
            public void Clone(out IStream ppstm) { throw new NotSupportedException(); }
        }
    }
}
