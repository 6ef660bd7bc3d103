using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using O2S.Components.PDFView4NET;
using Xunit;

namespace PDFView.Tests
{
    public class PDFViewControlTests
    {
        private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.pdf");

        [Fact]
        public void ShowView_File_ListsThePagesAndOpensTheTabsTheDocumentHas()
        {
            using (var v = new Viewer())
            {
                v.Control.ShowView(Sample);

                Assert.Equal("3", v.PageCount);
                Assert.Equal("1", v.CurrentPage);
                Assert.Equal(new[] { "Stránka:  1", "Stránka:  2", "Stránka:  3" }, v.Field<ListBox>("listStranky").Items.Cast<string>());
                Assert.True(v.TabEnabled("tabPageBookmar"));
                Assert.True(v.TabEnabled("tabPageAttachment"));
                Assert.InRange(v.Control.Zoom, 10, 200);
            }
        }

        [Fact]
        public void ShowView_Stream_LoadsTheDocument()
        {
            using (var v = new Viewer())
            {
                v.Control.ShowView(new MemoryStream(File.ReadAllBytes(Sample)));

                Assert.Equal("3", v.PageCount);
                Assert.Equal(new[] { "poznamka.txt" },
                    v.Field<PDFFileAttachmentsView>("pdfFileAttachmentsView").Items.Cast<ListViewItem>().Select(i => i.Text));
            }
        }

        [Fact]
        public void ShowView_MissingFileOrEmptyStream_TellsTheUser()
        {
            using (var v = new Viewer())
            {
                Assert.Equal("PDF", Viewer.WithDialog(() => v.Control.ShowView(Path.Combine(Path.GetTempPath(), "none.pdf"))));
                Assert.Equal("PDF", Viewer.WithDialog(() => v.Control.ShowView(new MemoryStream())));
                Assert.Equal("1", v.PageCount);
            }
        }

        [Fact]
        public void ShowView_UnreadableDocument_LeavesThePageViewShown()
        {
            string bad = Path.Combine(Path.GetTempPath(), "pdfview-bad.pdf");
            File.WriteAllText(bad, "no pdf");
            using (var v = new Viewer())
            {
                var view = v.Field<PDFPageView>("pdfPageView");
                v.Control.ShowView(Sample);
                Assert.Equal("PDF", Viewer.WithDialog(() => v.Control.ShowView(bad)));
                Assert.True(view.Visible && view.Enabled);
                Assert.Equal("PDF", Viewer.WithDialog(() => v.Control.ShowView(new MemoryStream(File.ReadAllBytes(bad)))));
                Assert.True(view.Visible && view.Enabled);
            }
            File.Delete(bad);
        }

        [Fact]
        public void Keyboard_TurnsPagesAndZooms()
        {
            using (var v = new Viewer())
            {
                v.Control.ShowView(Sample);

                v.Key(Keys.Control | Keys.End);
                Assert.Equal("3", v.CurrentPage);
                v.Key(Keys.Alt | Keys.Left);
                Assert.Equal("2", v.CurrentPage);
                v.Key(Keys.Control | Keys.Home);
                Assert.Equal("1", v.CurrentPage);

                v.Control.ViewDefault = PDFViewControl.DefaultView.Custom;
                v.Control.Zoom = 100;
                v.Key(Keys.Control | Keys.Oemplus);
                Assert.Equal(125, v.Control.Zoom);
                v.Key(Keys.Control | Keys.OemMinus);
                v.Key(Keys.Control | Keys.OemMinus);
                Assert.Equal(75, v.Control.Zoom);
                v.Control.Zoom = 5000;
                Assert.Equal(75, v.Control.Zoom);

                v.Key(Keys.F8);
                Assert.Equal(PDFViewControl.ControlView.None, v.Control.ViewControl);
                v.Key(Keys.F8);
                Assert.Equal(PDFViewControl.ControlView.AllPrinting, v.Control.ViewControl);
            }
        }

        [Fact]
        public void Bookmark_ShowsItsPage()
        {
            using (var v = new Viewer())
            {
                v.Control.ShowView(Sample);
                var tabs = v.Field<TabControl>("tabControl");
                tabs.SelectedTab = tabs.TabPages["tabPageBookmar"];
                Application.DoEvents();
                var bookmarks = v.Field<PDFBookmarksView>("pdfBookmarksView");

                Assert.Equal(new[] { "Kapitola 1", "Kapitola 2", "Kapitola 3" }, bookmarks.Nodes.Cast<TreeNode>().Select(n => n.Text));
                bookmarks.SelectedNode = bookmarks.Nodes[2];
                Application.DoEvents();

                Assert.Equal("3", v.CurrentPage);
            }
        }
    }
}
