/*
 * The WebBrowser that WebviewControl shows web pages in, extended by StartNewWindow, which tells the address a page
 * asks to open in a new window (the plain NewWindow event tells none). The address is the one the browser shows in
 * its status text when the new window is asked for (the link or script target).
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WebView
{
    public class WebviewControlEx : WebBrowser
    {
        /// <summary>Raised before a new window opens; cancelling it keeps the window from opening.</summary>
        public event EventHandler<BrowserExtendedNavigatingEventArgs> StartNewWindow;

        protected override void OnNewWindow(CancelEventArgs e)
        {
            Uri url = Uri.TryCreate(StatusText, UriKind.Absolute, out Uri u) ? u : null;
            var args = new BrowserExtendedNavigatingEventArgs(url, null);
            StartNewWindow?.Invoke(this, args);
            e.Cancel = args.Cancel;
            base.OnNewWindow(e);
        }
    }
}
