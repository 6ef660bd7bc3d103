/*
 * The control around the WebView2 browser (the Edge runtime) that WebviewControl shows "frax" pages in: navigation,
 * zoom, scripts, and element reads done by scripts in the page. A finished navigation raises DocumentCompleted. The
 * runtime runs on Windows only; here its stand-in WebView2Runtime.CoreView.
 */
using System;
using System.Windows.Forms;
using WebView2Runtime;

namespace WebView
{
    public class BrowserControl : UserControl
    {
        private readonly CoreView view = new CoreView { Dock = DockStyle.Fill };

        public BrowserControl()
        {
            Controls.Add(view);
            view.NavigationCompleted += (s, url) => DocumentCompleted?.Invoke(this, new WebBrowserDocumentCompletedEventArgs(ToUri(url)));
        }

        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted;

        public double ZoomFactor
        {
            get { return view.ZoomFactor; }
            set { view.ZoomFactor = value; }
        }

        public void Navigate(string url)
        {
            view.Navigate(url);
        }

        /// <summary>Runs a script; its value is dropped.</summary>
        public void InvokeScript(string js)
        {
            view.ExecuteScript(js);
        }

        /// <summary>Runs a script and gives its value as text (null for null or undefined).</summary>
        public string InvokeScriptSync(string js)
        {
            return view.ExecuteScript(js);
        }

        public string GetElementAttributeValueById(string id, string attr)
        {
            return view.ExecuteScript($"(function(e){{return e?e.getAttribute({Js(attr)}):null;}})(document.getElementById({Js(id)}))");
        }

        public string GetElementAttributeValueByQuerySelector(string query, string attr)
        {
            return view.ExecuteScript($"(function(e){{return e?e.getAttribute({Js(attr)}):null;}})(document.querySelector({Js(query)}))");
        }

        public string GetElementInnerTextById(string id)
        {
            return view.ExecuteScript($"(function(e){{return e?e.textContent:null;}})(document.getElementById({Js(id)}))");
        }

        public string GetElementPropertyValueById(string id, string attr)
        {
            return view.ExecuteScript($"(function(e){{return e?e[{Js(attr)}]:null;}})(document.getElementById({Js(id)}))");
        }

        /// <summary>A script string literal.</summary>
        private static string Js(string value)
        {
            return value == null ? "null" : "'" + value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "'";
        }

        private static Uri ToUri(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri : new Uri(System.IO.Path.GetFullPath(url));
        }
    }
}
