/*
 * Builds the three child views hidden and docked to fill the panel, and turns their events into
 * named ButtonClick notifications for the host. Navigate later decides which child is visible.
 * Document completion from either browser and a few key combinations are reported as fixed
 * strings. New-window requests are cancelled, and http or https targets are handed to
 * Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using WebView;

namespace Dialog.Webview
{
    public partial class WebviewControl : Panel
    {
        /// <summary>
        /// Layout is suspended while the children are added and docked, then resumed without
        /// forcing a layout pass. Key previews are attached to the panel, the legacy browser and
        /// the PDF control; webView2 gets only the completion handler.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            webView = new WebviewControlEx();
            this.webView.ScriptErrorsSuppressed = true;
            webView.StartNewWindow += new EventHandler<BrowserExtendedNavigatingEventArgs>(WebviewControl_StartNewWindow);
            webView.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebviewControl_DocumentCompleted);
            this.pdfPageView = PdfControlEx.CreateControl();
            this.webView2 = new BrowserControl();
            webView2.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(WebviewControl_DocumentCompleted);
            // WebviewControl
            this.Controls.Add(webView);
            this.Controls.Add(this.pdfPageView);
            this.Controls.Add(webView2);
            webView.Visible = false;
            webView.Dock = DockStyle.Fill;
            this.pdfPageView.Visible = false;
            this.pdfPageView.Dock = DockStyle.Fill;
            webView2.Visible = false;
            webView2.Dock = DockStyle.Fill;
            ResumeLayout(false);

            PreviewKeyDown += new PreviewKeyDownEventHandler(WebviewControl_PreviewKeyDown);
            webView.PreviewKeyDown += new PreviewKeyDownEventHandler(WebviewControl_PreviewKeyDown);
            this.pdfPageView.PreviewKeyDown += new PreviewKeyDownEventHandler(WebviewControl_PreviewKeyDown);
        }
        /// <summary>
        /// Both browsers report through this handler with the same string, so the host cannot tell
        /// which one finished. Nothing is raised when there are no subscribers.
        /// </summary>
        private void WebviewControl_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            if (ButtonClick != null)
            {
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_DocumentCompleted|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                ButtonClick("DocumentCompleted");
                Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-WebviewControl_DocumentCompleted|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            }
        }
        /// <summary>
        /// Any Alt combination is ignored. Without Ctrl, Enter and Escape are reported; with Ctrl,
        /// Enter and F4 are reported. Shift is not tested, so Shift+Enter is reported as plain
        /// Enter.
        /// </summary>
        private void WebviewControl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (ButtonClick != null)
            {
                if (!e.Alt)
                {
                    if (!e.Control)
                    {
                        switch (e.KeyCode)
                        {
                        case Keys.Enter:
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownEnter|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            ButtonClick("PreviewKeyDownEnter");
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-WebviewControl_PreviewKeyDownEnter|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            break;
                        case Keys.Escape:
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownEscape|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            ButtonClick("PreviewKeyDownEscape");
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownEscape|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            break;
                        default:
                            break;
                        }
                    }
                    else
                    {
                        switch (e.KeyCode)
                        {
                        case Keys.Enter:
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownCtrlEnter|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            ButtonClick("PreviewKeyDownCtrlEnter");
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-WebviewControl_PreviewKeyDownCtrlEnter|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            break;
                        case Keys.F4:
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownCtrlF4|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            ButtonClick("PreviewKeyDownCtrlF4");
                            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_PreviewKeyDownCtrlF4|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
                            break;
                        default:
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The request is always cancelled, so no browser window opens from the page. Only absolute
        /// http or https addresses are passed on; other schemes such as mailto are dropped.
        /// </summary>
        private void WebviewControl_StartNewWindow(object sender, BrowserExtendedNavigatingEventArgs e)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+WebviewControl_StartNewWindow|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e));
            e.Cancel = true;
            if (e.Url != null && e.Url.IsAbsoluteUri
                && (e.Url.Scheme == Uri.UriSchemeHttp || e.Url.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(e.Url.AbsoluteUri);
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-WebviewControl_StartNewWindow|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), e));
        }
    }
}
