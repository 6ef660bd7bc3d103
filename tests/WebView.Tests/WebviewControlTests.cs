using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using Dialog.Webview;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebView.Tests
{
    // The browser control as a host drives it: created in a window, navigated, read and changed.
    public class WebviewControlTests : IDisposable
    {
        static readonly string Pages = Path.Combine(Path.GetDirectoryName(typeof(WebviewControlTests).Assembly.Location), "pages");
        readonly Form window = new Form();
        readonly WebviewControl control;
        readonly List<string> events = new List<string>();

        public WebviewControlTests()
        {
            // Mono's WebBrowser takes the engine stand-in (assembly mono-webkit).
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            control = new WebviewControl();
            window.Controls.Add(control);
            window.Show();
            control.ButtonClick += s => events.Add(s);
        }

        public void Dispose()
        {
            window.Dispose();
        }

        T Inner<T>() where T : Control
        {
            return control.Controls.OfType<T>().Single();
        }

        [Fact]
        public void WebPageOpensInWebBrowserAndReportsCompletion()
        {
            control.Navigate(Path.Combine(Pages, "page.htm"));
            Assert.True(Inner<global::WebView.WebviewControlEx>().Visible);
            Assert.False(Inner<global::WebView.BrowserControl>().Visible);
            Assert.Equal("Example page", control.GetElementInnerTextById("title"));
            Assert.Equal("big", control.GetElementAttributeValueById("title", "class"));
            Assert.Null(control.GetElementInnerTextById("missing"));
            Assert.Contains("DocumentCompleted", events);
        }

        [Fact]
        public void ScriptRunsInWebPage()
        {
            control.Navigate(Path.Combine(Pages, "page.htm"));
            Assert.Equal("42", control.InvokeScript("6*7"));
            Assert.Equal("Web page", control.InvokeScript("document.title"));
        }

        [Fact]
        public void FraxPageOpensInWebView2WithItsReadsAndZoom()
        {
            control.Navigate(Path.Combine(Pages, "healthplus", "page.htm"));
            Assert.True(Inner<global::WebView.BrowserControl>().Visible);
            Assert.False(Inner<global::WebView.WebviewControlEx>().Visible);
            Assert.Equal("Risk calculator", control.GetElementInnerTextById("title"));
            Assert.Equal("65", control.GetElementAttributeValueById("age", "value"));
            Assert.Equal("age", control.GetElementAttributeValueByQuerySelector("input.field", "name"));
            Assert.Equal("age", control.GetElementPropertyValueById("age", "id"));
            Assert.Equal("", control.InvokeScript("document.title = 'set'"));
            Assert.Equal("set", control.InvokeScriptSync("document.title"));
            control.Zoom = 150;
            Assert.Equal(150, control.Zoom);
            Assert.Equal(1.5, Inner<global::WebView.BrowserControl>().ZoomFactor);
            Assert.Contains("DocumentCompleted", events);
        }

        [Fact]
        public void PdfOpensInPdfControlWithoutWebView2Runtime()
        {
            control.Navigate(Path.Combine(Pages, "doc.pdf"));
            var pdf = Inner<PdfActiveX.PdfView>();
            Assert.True(pdf.Visible);
            Assert.Equal(2, pdf.PageCount);
            Assert.Equal("", control.GetElementInnerTextById("title"));   // no reader in pdf mode
        }

        [Fact]
        public void UpdateDomAppliesEachVerbToElementsWithId()
        {
            control.Navigate(Path.Combine(Pages, "page.htm"));
            control.UpdateDom(new MemoryIStream(@"<Update>
  <SetText Id='title' Value='Changed' />
  <SetAttr Id='text' Attribute='class' Value='note' />
  <RemoveAttr Id='name' Attribute='disabled' />
  <SetText Id='missing' Value='skipped' />
  <SetText Value='no id: skipped' />
  <Unknown Id='text' Value='ignored' />
</Update>"));
            Assert.Equal("Changed", control.GetElementInnerTextById("title"));
            Assert.Equal("note", control.GetElementAttributeValueById("text", "class"));
            Assert.Null(control.GetElementAttributeValueById("name", "disabled"));
            Assert.Equal("Shown in the web (WebBrowser) engine.", control.GetElementInnerTextById("text"));
        }

        [Fact]
        public void UpdateDomDoesNothingOutsideWebMode()
        {
            control.Navigate(Path.Combine(Pages, "healthplus", "page.htm"));
            control.UpdateDom(new MemoryIStream("<Update><SetText Id='title' Value='Changed' /></Update>"));
            Assert.Equal("Risk calculator", control.GetElementInnerTextById("title"));
        }

        [Fact]
        public void PlacementAndVisibilityMapToTheControl()
        {
            control.PosLeft = 12;
            control.PosTop = 7;
            control.SizeWidth = 300;
            control.SizeHeight = 200;
            Assert.Equal(new Padding(12, 7, control.Margin.Right, control.Margin.Bottom), control.Margin);
            Assert.Equal(new System.Drawing.Size(300, 200), control.Size);
            IWebviewControl host = control;
            Assert.Equal(-1, host.Visible);
            host.Visible = 0;
            Assert.False(control.Visible);
            Assert.Equal(0, host.Visible);
        }

        [Fact]
        public void KeysAreReportedToHost()
        {
            var preview = typeof(Control).GetMethod("OnPreviewKeyDown", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (var keys in new[] { Keys.Enter, Keys.Escape, Keys.Control | Keys.Enter, Keys.Control | Keys.F4, Keys.Alt | Keys.Enter, Keys.A })
                preview.Invoke(control, new object[] { new PreviewKeyDownEventArgs(keys) });
            Assert.Equal(new[] { "PreviewKeyDownEnter", "PreviewKeyDownEscape", "PreviewKeyDownCtrlEnter", "PreviewKeyDownCtrlF4" }, events);
        }

        [Fact]
        public void PopUpReachesTheControlWithItsAddress()
        {
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                control.Navigate(Path.Combine(Pages, "page.htm"));
                control.InvokeScript("window.open(document.links[0].href)");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // WebviewControl_StartNewWindow got the address; it cancels the window and hands the address to
            // Process.Start (which Mono 6.8 here does not pass on to xdg-open). The page stays.
            Assert.Contains("|+WebviewControl_StartNewWindow|", trace.ToString());
            Assert.Contains("|Url=https://www.example.org/, Frame=, Cancel=False", trace.ToString());
            Assert.Equal("Example page", control.GetElementInnerTextById("title"));
        }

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
