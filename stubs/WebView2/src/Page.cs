/*
 * Stand-in for a browser's page (the work of the IE, WebView2 or other engine, which don't run here): loads a page
 * from a file path, a file:// or an http(s):// address, parses its HTML with AngleSharp and runs scripts with Jint
 * against that DOM ("document", and "window" with open()). It lays nothing out and runs none of the page's own scripts.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Jint;
using Jint.Runtime.Interop;

namespace WebView2Runtime
{
    public class Page
    {
        private Engine script;

        public Page()
        {
            Show("about:blank", "");
        }

        /// <summary>The parsed page.</summary>
        public IDocument Document { get; private set; }

        /// <summary>The address the page was loaded from.</summary>
        public string Url { get; private set; }

        /// <summary>Raised with the address a script opens a new window on (window.open).</summary>
        public event Action<string> NewWindow;

        public void Load(string url)
        {
            Show(url, Fetch(url));
        }

        /// <summary>Replaces the page with the given HTML.</summary>
        public void Show(string url, string html)
        {
            Url = url;
            Document = new HtmlParser().ParseDocument(html ?? "");
            // The DOM's members are reached by their script names (getElementById for GetElementById).
            script = new Engine(o => o.SetTypeResolver(new TypeResolver { MemberNameComparer = StringComparer.OrdinalIgnoreCase }));
            script.SetValue("document", Document);
            script.SetValue("window", new Window(this));
        }

        /// <summary>Runs a script in the page and gives its value as text (null for null or undefined).</summary>
        public string Evaluate(string js)
        {
            var value = script.Evaluate(js ?? "");
            return value.IsNull() || value.IsUndefined() ? null : value.ToString();
        }

        /// <summary>The page's text, for the stand-in views to paint.</summary>
        public string Text
        {
            get { return ((Document.Title ?? "") + Environment.NewLine + (Document.Body?.TextContent ?? "")).Trim(); }
        }

        private static string Fetch(string url)
        {
            string address = url;
            int hash = address.IndexOf('#');
            if (Uri.TryCreate(address, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    return client.DownloadString(uri);
            }
            if (hash >= 0)
                address = address.Substring(0, hash);
            if (Uri.TryCreate(address, UriKind.Absolute, out uri) && uri.IsFile)
                address = uri.LocalPath;
            return File.ReadAllText(address);
        }

        /// <summary>The "window" object of the scripts.</summary>
        public class Window
        {
            private readonly Page page;

            internal Window(Page page)
            {
                this.page = page;
            }

            public void Open(string url)
            {
                page.NewWindow?.Invoke(url);
            }
        }
    }
}
