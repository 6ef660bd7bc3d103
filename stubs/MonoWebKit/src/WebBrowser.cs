/*
 * Stand-in for the browser engine behind System.Windows.Forms.WebBrowser (on Windows the IE engine, which 010's
 * WebviewControlEx derives from): Mono's WebBrowser takes its engine from the assembly "mono-webkit", type
 * Mono.WebKit.WebBrowser, when MONO_BROWSER_ENGINE=webkit. Pages are loaded, parsed and scripted by
 * WebView2Runtime.Page (AngleSharp, Jint); nothing is rendered. A finished load raises LoadFinished (the
 * WebBrowser's DocumentCompleted); a script's window.open(url) shows the address in the status text and asks for a
 * new window (the WebBrowser's NewWindow). Script errors are not thrown to the host, as a browser keeps them to the
 * page: InvokeScript then gives null. Members the WebBrowser does not reach throw NotSupportedException.
 */
using System;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;
using WebView2Runtime;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser
    {
        private readonly Navigation navigation;
        private readonly DocumentNode document;
        private readonly WindowNode window;
        private bool initialized;

        public WebBrowser()
        {
            Page = new Page();
            navigation = new Navigation(this);
            document = new DocumentNode(this);
            window = new WindowNode(this);
            Page.NewWindow += url =>
            {
                Status = url;
                StatusChanged?.Invoke(this, new StatusChangedEventArgs(url, 0));
                CreateNewWindow?.Invoke(this, new CreateNewWindowEventArgs(false));
            };
        }

        internal Page Page { get; }
        internal string Status { get; private set; } = "";
        internal DocumentNode DocumentNode { get { return document; } }
        internal WindowNode WindowNode { get { return window; } }

        internal void Go(string url)
        {
            if (url == "about:blank")
                Page.Show(url, "");
            else
                Page.Load(url);
            Finished(url);
        }

        private void Show(string url, string html)
        {
            Page.Show(url, html);
            Finished(url);
        }

        private void Finished(string url)
        {
            string uri = Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.AbsoluteUri : new Uri(System.IO.Path.GetFullPath(url)).AbsoluteUri;
            LoadFinished?.Invoke(this, new LoadFinishedEventArgs(uri));
        }

        bool IWebBrowser.Initialized { get { return initialized; } }
        IWindow IWebBrowser.Window { get { return window; } }
        IDocument IWebBrowser.Document { get { return document; } }
        bool IWebBrowser.Offline { get; set; }
        INavigation IWebBrowser.Navigation { get { return navigation; } }
        event NodeEventHandler IWebBrowser.KeyDown { add { } remove { } }
        event NodeEventHandler IWebBrowser.KeyPress { add { } remove { } }
        event NodeEventHandler IWebBrowser.KeyUp { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseClick { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseDoubleClick { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseDown { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseEnter { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseLeave { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseMove { add { } remove { } }
        event NodeEventHandler IWebBrowser.MouseUp { add { } remove { } }
        event System.EventHandler IWebBrowser.Focus { add { } remove { } }
        public event CreateNewWindowEventHandler CreateNewWindow;
        event AlertEventHandler IWebBrowser.Alert { add { } remove { } }
        event LoadStartedEventHandler IWebBrowser.LoadStarted { add { } remove { } }
        event LoadCommitedEventHandler IWebBrowser.LoadCommited { add { } remove { } }
        event ProgressChangedEventHandler IWebBrowser.ProgressChanged { add { } remove { } }
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        event SecurityChangedEventHandler IWebBrowser.SecurityChanged { add { } remove { } }
        event ContextMenuEventHandler IWebBrowser.ContextMenuShown { add { } remove { } }
        event NavigationRequestedEventHandler IWebBrowser.NavigationRequested { add { } remove { } }
        bool IWebBrowser.Load(System.IntPtr handle, int width, int height) { initialized = true; return true; }
        void IWebBrowser.Shutdown() { }
        void IWebBrowser.FocusIn(FocusOption focus) { }
        void IWebBrowser.FocusOut() { }
        void IWebBrowser.Activate() { }
        void IWebBrowser.Deactivate() { }
        void IWebBrowser.Resize(int width, int height) { }
        void IWebBrowser.Render(byte[] data) { Show("about:blank", System.Text.Encoding.UTF8.GetString(data)); }
        void IWebBrowser.Render(string html) { Show("about:blank", html); }
        void IWebBrowser.Render(string html, string uri, string contentType) { Show(uri, html); }
        void IWebBrowser.ExecuteScript(string script) { document.Run(script); }
    }

    internal class Navigation : INavigation
    {
        private readonly WebBrowser browser;

        internal Navigation(WebBrowser browser)
        {
            this.browser = browser;
        }

        bool INavigation.CanGoBack { get { return false; } }
        bool INavigation.CanGoForward { get { return false; } }
        int INavigation.HistoryCount { get { return 1; } }
        bool INavigation.Back() { throw new NotSupportedException(); }
        bool INavigation.Forward() { throw new NotSupportedException(); }
        void INavigation.Home() { throw new NotSupportedException(); }
        void INavigation.Reload() { browser.Go(browser.Page.Url); }
        void INavigation.Reload(ReloadOption option) { browser.Go(browser.Page.Url); }
        void INavigation.Stop() { }
        void INavigation.Go(int index) { throw new NotSupportedException(); }
        void INavigation.Go(int index, bool relative) { throw new NotSupportedException(); }
        void INavigation.Go(string url) { browser.Go(url); }
        void INavigation.Go(string url, LoadFlags flags) { browser.Go(url); }
    }

    internal class Node : INode
    {
        protected readonly WebBrowser browser;
        private readonly AngleSharp.Dom.INode node;

        internal Node(WebBrowser browser, AngleSharp.Dom.INode node)
        {
            this.browser = browser;
            this.node = node;
        }

        protected IElement Wrap(AngleSharp.Dom.IElement element)
        {
            return element == null ? null : new ElementNode(browser, element);
        }

        public override bool Equals(object obj)
        {
            return obj is Node other && Equals(other.node, node);
        }

        public override int GetHashCode()
        {
            return node == null ? 0 : node.GetHashCode();
        }

        IAttributeCollection INode.Attributes { get { throw new NotSupportedException(); } }
        INodeList INode.ChildNodes { get { throw new NotSupportedException(); } }
        INode INode.FirstChild { get { throw new NotSupportedException(); } }
        INode INode.LastChild { get { throw new NotSupportedException(); } }
        string INode.LocalName { get { return node.NodeName; } }
        INode INode.Next { get { throw new NotSupportedException(); } }
        IDocument INode.Owner { get { return browser.DocumentNode; } }
        INode INode.Parent { get { throw new NotSupportedException(); } }
        INode INode.Previous { get { throw new NotSupportedException(); } }
        NodeType INode.Type { get { throw new NotSupportedException(); } }
        string INode.Value { get { return node.NodeValue; } set { node.NodeValue = value; } }
        System.IntPtr INode.AccessibleObject { get { throw new NotSupportedException(); } }
        event NodeEventHandler INode.Click { add { } remove { } }
        event NodeEventHandler INode.DoubleClick { add { } remove { } }
        event NodeEventHandler INode.KeyDown { add { } remove { } }
        event NodeEventHandler INode.KeyPress { add { } remove { } }
        event NodeEventHandler INode.KeyUp { add { } remove { } }
        event NodeEventHandler INode.MouseDown { add { } remove { } }
        event NodeEventHandler INode.MouseEnter { add { } remove { } }
        event NodeEventHandler INode.MouseLeave { add { } remove { } }
        event NodeEventHandler INode.MouseMove { add { } remove { } }
        event NodeEventHandler INode.MouseOver { add { } remove { } }
        event NodeEventHandler INode.MouseUp { add { } remove { } }
        event NodeEventHandler INode.OnFocus { add { } remove { } }
        event NodeEventHandler INode.OnBlur { add { } remove { } }
        INode INode.InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
        INode INode.ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
        INode INode.RemoveChild(INode child) { throw new NotSupportedException(); }
        INode INode.AppendChild(INode child) { throw new NotSupportedException(); }
        void INode.FireEvent(string eventName) { throw new NotSupportedException(); }
        void INode.AttachEventHandler(string eventName, System.EventHandler handler) { }
        void INode.DetachEventHandler(string eventName, System.EventHandler handler) { }
        void INode.AttachEventHandler(string eventName, System.Delegate handler) { }
        void INode.DetachEventHandler(string eventName, System.Delegate handler) { }
    }

    internal class DocumentNode : Node, IDocument
    {
        internal DocumentNode(WebBrowser browser) : base(browser, null)
        {
        }

        internal string Run(string script)
        {
            try
            {
                return browser.Page.Evaluate(script);
            }
            catch (System.Exception e)
            {
                System.Diagnostics.Trace.WriteLine("[mono-webkit] script error: " + e.Message);
                return null;
            }
        }

        IElement IDocument.Active { get { throw new NotSupportedException(); } }
        string IDocument.ActiveLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElementCollection IDocument.Anchors { get { throw new NotSupportedException(); } }
        IElementCollection IDocument.Applets { get { throw new NotSupportedException(); } }
        string IDocument.Background { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IDocument.BackColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElement IDocument.Body { get { return Wrap(browser.Page.Document.Body); } }
        string IDocument.Charset { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IDocument.Cookie { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElement IDocument.DocumentElement { get { return Wrap(browser.Page.Document.DocumentElement); } }
        IDocumentType IDocument.DocType { get { throw new NotSupportedException(); } }
        string IDocument.Domain { get { throw new NotSupportedException(); } }
        string IDocument.ForeColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElementCollection IDocument.Forms { get { throw new NotSupportedException(); } }
        IElementCollection IDocument.Images { get { throw new NotSupportedException(); } }
        IDOMImplementation IDocument.Implementation { get { throw new NotSupportedException(); } }
        string IDocument.LinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IElementCollection IDocument.Links { get { throw new NotSupportedException(); } }
        IStylesheetList IDocument.Stylesheets { get { throw new NotSupportedException(); } }
        string IDocument.Title { get { return browser.Page.Document.Title; } set { browser.Page.Document.Title = value; } }
        string IDocument.Url { get { return browser.Page.Url; } }
        string IDocument.VisitedLinkColor { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IWindow IDocument.Window { get { return browser.WindowNode; } }
        event System.EventHandler IDocument.LoadStopped { add { } remove { } }
        IAttribute IDocument.CreateAttribute(string name) { throw new NotSupportedException(); }
        IElement IDocument.CreateElement(string tagName) { throw new NotSupportedException(); }
        IElement IDocument.GetElementById(string id) { return Wrap(browser.Page.Document.GetElementById(id)); }
        IElement IDocument.GetElement(int x, int y) { throw new NotSupportedException(); }
        IElementCollection IDocument.GetElementsByTagName(string id) { throw new NotSupportedException(); }
        void IDocument.Write(string text) { throw new NotSupportedException(); }
        string IDocument.InvokeScript(string script) { return Run(script); }
    }

    internal class ElementNode : Node, IElement
    {
        private readonly AngleSharp.Dom.IElement element;

        internal ElementNode(WebBrowser browser, AngleSharp.Dom.IElement element) : base(browser, element)
        {
            this.element = element;
        }

        IElementCollection IElement.All { get { throw new NotSupportedException(); } }
        IElementCollection IElement.Children { get { throw new NotSupportedException(); } }
        int IElement.ClientWidth { get { throw new NotSupportedException(); } }
        int IElement.ClientHeight { get { throw new NotSupportedException(); } }
        int IElement.ScrollHeight { get { throw new NotSupportedException(); } }
        int IElement.ScrollWidth { get { throw new NotSupportedException(); } }
        int IElement.ScrollLeft { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IElement.ScrollTop { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IElement.OffsetHeight { get { throw new NotSupportedException(); } }
        int IElement.OffsetWidth { get { throw new NotSupportedException(); } }
        int IElement.OffsetLeft { get { throw new NotSupportedException(); } }
        int IElement.OffsetTop { get { throw new NotSupportedException(); } }
        IElement IElement.OffsetParent { get { throw new NotSupportedException(); } }
        string IElement.InnerText { get { return element.TextContent; } set { element.TextContent = value; } }
        string IElement.InnerHTML { get { return element.InnerHtml; } set { element.InnerHtml = value; } }
        string IElement.OuterText { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IElement.OuterHTML { get { return element.OuterHtml; } set { throw new NotSupportedException(); } }
        string IElement.Style { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        int IElement.TabIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        string IElement.TagName { get { return element.TagName; } }
        bool IElement.Disabled { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        System.IO.Stream IElement.ContentStream { get { throw new NotSupportedException(); } }
        IElement IElement.AppendChild(IElement child) { throw new NotSupportedException(); }
        void IElement.Blur() { }
        void IElement.Focus() { }
        bool IElement.HasAttribute(string name) { return element.HasAttribute(name); }
        string IElement.GetAttribute(string name) { return element.GetAttribute(name); }
        IElementCollection IElement.GetElementsByTagName(string id) { throw new NotSupportedException(); }
        void IElement.ScrollIntoView(bool alignWithTop) { throw new NotSupportedException(); }
        void IElement.SetAttribute(string name, string value) { if (value == null) element.RemoveAttribute(name); else element.SetAttribute(name, value); }
    }

    internal class WindowNode : IWindow
    {
        private readonly WebBrowser browser;

        internal WindowNode(WebBrowser browser)
        {
            this.browser = browser;
        }

        IDocument IWindow.Document { get { return browser.DocumentNode; } }
        IWindowCollection IWindow.Frames { get { throw new NotSupportedException(); } }
        string IWindow.Name { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        IWindow IWindow.Parent { get { throw new NotSupportedException(); } }
        string IWindow.StatusText { get { return browser.Status; } }
        IWindow IWindow.Top { get { throw new NotSupportedException(); } }
        IHistory IWindow.History { get { throw new NotSupportedException(); } }
        event System.EventHandler IWindow.Load { add { } remove { } }
        event System.EventHandler IWindow.Unload { add { } remove { } }
        event System.EventHandler IWindow.OnFocus { add { } remove { } }
        event System.EventHandler IWindow.OnBlur { add { } remove { } }
        event System.EventHandler IWindow.Error { add { } remove { } }
        event System.EventHandler IWindow.Scroll { add { } remove { } }
        void IWindow.AttachEventHandler(string eventName, System.EventHandler handler) { }
        void IWindow.DetachEventHandler(string eventName, System.EventHandler handler) { }
        void IWindow.Focus() { }
        void IWindow.Open(string url) { browser.Go(url); }
        void IWindow.ScrollTo(int x, int y) { throw new NotSupportedException(); }
    }
}
