/*
 * Hosts one of three docked child views in a COM-visible panel and sends the host's calls to
 * whichever view the last Navigate chose. Navigate sorts the URL into a view type, stores it in
 * viewType and shows exactly one child. The DOM and script methods read that stored type through
 * DetermineViewType and call the matching browser. Zoom, GetElementAttributeValueByQuerySelector,
 * GetElementPropertyValueById and InvokeScriptSync call webView2 directly whatever the type. The
 * methods with a try block pass any exception to ValvivexContainer.FailException and then rethrow
 * it.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.Xml;
using valvivex.lib;
using Microsoft.Win32;
using WebView;

namespace Dialog.Webview
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("Dialog.Webview.IWebviewControlEvents")]
    [Guid("CD1E7CAF-A6AA-4260-B8BB-EF7D55E55066")]
    [ComVisible(true)]
    public partial class WebviewControl : System.Windows.Forms.Panel, IWebviewControl
    {
        /// <summary>
        /// Entry and exit tracing for the class is switched by this one switch. It is named after
        /// the lower-cased class name and defaults to "1" (enabled) unless application
        /// configuration sets it otherwise.
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(WebviewControl).Name.ToLowerInvariant(), "Protokoluje rozhranni " + typeof(WebviewControl).ToString(), "1");
        /// <summary>
        /// The type stays unknown until the first Navigate. Navigate can set pdf, but no method has
        /// a pdf branch, so DOM and script calls do nothing while a PDF is shown.
        /// </summary>
        private enum ViewType { unknown, web, pdf, frax };

        /// <summary>
        /// Created by PdfControlEx and shown only for .pdf URLs when the registry check in
        /// IsWebView2Deployed fails.
        /// </summary>
        private Control pdfPageView;
        /// <summary>
        /// Browser used for the web view type; UpdateDom and the "eval" form of InvokeScript work
        /// only through it.
        /// </summary>
        private WebviewControlEx webView;
        /// <summary>
        /// Browser used for frax URLs and, when installed, for PDFs.
        /// </summary>
        private BrowserControl webView2;

        /// <summary>
        /// Written only by Navigate and read through DetermineViewType, so a DOM call reflects the
        /// most recent Navigate, not whether its page has finished loading.
        /// </summary>
        private ViewType viewType = ViewType.unknown;

        public WebviewControl()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// The control is registered with the container before its children are built.
        /// </summary>
        public WebviewControl(IContainer container)
        {
            container.Add(this);
            this.InitializeComponent();
        }

        #region IWebviewControl Members
        /// <summary>
        /// Raised by the handlers in InitializeComponent with names such as "DocumentCompleted" or
        /// "PreviewKeyDownEnter", not only for clicks.
        /// </summary>
        public event EventClickCallback ButtonClick;

        /// <summary>
        /// Position is kept in Margin.Left rather than Location, so it matters only to a parent
        /// layout that honours margins.
        /// </summary>
        public int PosLeft
        {
            get
            {
                return (Margin.Left);
            }
            set
            {
                // Padding is a struct returned by value, so it is copied, changed and assigned
                // back; changing Margin.Left in place would not compile.
                Padding pd = Margin;
                pd.Left = value;
                Margin = pd;
            }
        }
        public int PosTop
        {
            get
            {
                return (Margin.Top);
            }
            set
            {
                Padding pd = Margin;
                pd.Top = value;
                Margin = pd;
            }
        }
        public int SizeHeight
        {
            get
            {
                return (Size.Height);
            }
            set
            {
                // Size is a struct too, so the same copy, change and assign-back is needed for the
                // change to take effect.
                Size size = Size;
                size.Height = value;
                Size = size;
            }
        }
        public int SizeWidth
        {
            get
            {
                return (Size.Width);
            }
            set
            {
                Size size = Size;
                size.Width = value;
                Size = size;
            }
        }
        /// <summary>
        /// Exposed as a whole percentage of webView2's zoom. A factor of 1.25 reads as 125 and
        /// 1.255 truncates to 125; setting 150 stores 1.5.
        /// </summary>
        public int Zoom
        {
            get
            {
                return ((int)(webView2.ZoomFactor * 100));
            }
            set
            {
                webView2.ZoomFactor = (double)value / 100;
            }
        }
        /// <summary>
        /// COM-style boolean: true reads as -1 and false as 0, and any non-zero value sets the
        /// control visible.
        /// </summary>
        int IWebviewControl.Visible
        {
            get
            {
                return (Visible ? -1 : 0);
            }
            set
            {
                Visible = value != 0;
            }
        }
        #endregion

        /// <summary>
        /// With the web type it looks up the element in the HTML document and returns null if the
        /// element is missing. The frax type delegates to webView2, and the pdf and unknown types
        /// return null.
        /// </summary>
        public string GetElementAttributeValueById(string id, string attr)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetElementAttributeValueById|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), id, attr));
            string value = null;
            try
            {
                switch (DetermineViewType())
                {
                case ViewType.web:
                    HtmlElement el = webView.Document.GetElementById(id);
                    if (el != null)
                    {
                        value = el.GetAttribute(attr);
                    }
                    break;
                case ViewType.frax:
                    value = webView2.GetElementAttributeValueById(id, attr);
                    break;
                }
            }
            catch (Exception xcp)
            {
                // The failure is reported first and then rethrown with "throw;" so the caller
                // still receives the original exception and stack.
                ValvivexContainer.FailException(xcp, "GetElementAttributeValueById", new StackTrace(true), null, null);
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetElementAttributeValueById|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
            return (value);
        }
        /// <summary>
        /// No view-type check and no try block, so it queries webView2 even while another child is
        /// visible.
        /// </summary>
        public string GetElementAttributeValueByQuerySelector(string query, string attr)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetElementAttributeValueByQuerySelector|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), query, attr));
            string value = this.webView2.GetElementAttributeValueByQuerySelector(query, attr);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetElementAttributeValueByQuerySelector|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
            return (value);
        }
        /// <summary>
        /// The web type returns null for a missing element, while the pdf and unknown types return
        /// an empty string, so callers must handle both.
        /// </summary>
        public string GetElementInnerTextById(string id)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetElementInnerTextById|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), id));
            string text = "";
            try
            {
                switch (DetermineViewType())
                {
                case ViewType.web:
                    HtmlElement el = webView.Document.GetElementById(id);
                    if (el != null)
                    {
                        text = el.InnerText;
                    }
                    else
                    {
                        text = null;
                    }
                    break;
                case ViewType.frax:
                    text = webView2.GetElementInnerTextById(id);
                    break;
                }
            }
            catch (Exception xcp)
            {
                ValvivexContainer.FailException(xcp, "GetElementInnerTextById", new StackTrace(true), null, null);
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetElementInnerTextById|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), text));
            return (text);
        }
        /// <summary>
        /// Like the query-selector variant, it reads from webView2 whatever viewType is and has no
        /// failure reporting.
        /// </summary>
        public string GetElementPropertyValueById(string id, string attr)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetElementPropertyValueById|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), id, attr));
            string value = this.webView2.GetElementPropertyValueById(id, attr);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetElementPropertyValueById|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
            return (value);
        }
        /// <summary>
        /// The web type passes the script text to the page's "eval" and returns the result's
        /// ToString, or null. The frax result is ignored, so frax, pdf and unknown all return an
        /// empty string.
        /// </summary>
        public string InvokeScript(string js)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+InvokeScript|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), js));
            string value = "";
            try
            {
                switch (DetermineViewType())
                {
                case ViewType.web:
                    {
                        object[] args = { js };
                        object result = webView.Document.InvokeScript("eval", args);
                        if (result != null)
                        {
                            value = result.ToString();
                        }
                        else
                        {
                            value = null;
                        }
                        break;
                    }
                case ViewType.frax:
                    webView2.InvokeScript(js);
                    break;
                }
            }
            catch (Exception xcp)
            {
                ValvivexContainer.FailException(xcp, "InvokeScript", new StackTrace(true), null, null);
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-InvokeScript|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
            return (value);
        }
        /// <summary>
        /// The only way to get a script result from webView2. It traces under the InvokeScript
        /// name, so both methods appear alike in the log.
        /// </summary>
        public string InvokeScriptSync(string js)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+InvokeScript|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), js));
            string value = this.webView2.InvokeScriptSync(js);
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-InvokeScript|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), value));
            return (value);
        }
        /// <summary>
        /// The checks run in a fixed order: listed hosts, then a .pdf ending, then everything else.
        /// A .pdf URL on a listed host therefore opens as frax.
        /// </summary>
        public void Navigate(string url)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+Navigate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), url));
            try
            {
                if (IsFraxUrl(url))
                {
                    this.viewType = ViewType.frax;

                    // All three children are docked to fill the panel, so the others are hidden
                    // before the chosen one is shown; otherwise they would overlap.
                    this.pdfPageView.Visible = false;
                    this.webView.Visible = false;

                    this.webView2.Visible = true;
                    this.webView2.Navigate(url);
                }
                else if (IsPdfUrl(url))
                {
                    this.viewType = ViewType.pdf;

                    if (IsWebView2Deployed())
                    {
                        this.pdfPageView.Visible = false;
                        this.webView.Visible = false;

                        this.webView2.Visible = true;
                        // The Uri must be absolute, so a relative path throws here and the
                        // exception is reported and rethrown. The appended fragment asks the PDF
                        // viewer to fit the page width and hide its toolbar.
                        Uri uri = new Uri(url, UriKind.Absolute);
                        this.webView2.Navigate(uri.ToString() + "#view=FitH&toolbar=0");
                    }
                    else
                    {
                        this.webView.Visible = false;
                        this.webView2.Visible = false;

                        this.pdfPageView.Visible = true;
                        PdfControlEx.Navigate(this.pdfPageView, url);
                    }
                }
                else
                {
                    this.viewType = ViewType.web;

                    this.pdfPageView.Visible = false;
                    this.webView2.Visible = false;

                    this.webView.Visible = true;
                    this.webView.Navigate(url);
                }
            }
            catch (Exception xcp)
            {
                ValvivexContainer.FailException(xcp, "Navigate", new StackTrace(true), null, null);
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-Navigate|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }
        /// <summary>
        /// Applies a batch of XML edits to the page, but only in the web view; other types ignore
        /// the message. Each child element of the root is one command, for example &lt;SetAttr
        /// Id="x" Attribute="class" Value="on"/&gt;. Children that are not elements, have a blank
        /// Id, name an element the page lacks, or have an unknown name are skipped silently.
        /// </summary>
        public void UpdateDom(IStream message)
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+UpdateDom|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            try
            {
                switch (DetermineViewType())
                {
                case ViewType.web:
                    using (Stream messageStream = StreamAdaptor.CreateFromIStream(message))
                    {
                        // Rewinds first because the COM stream may arrive positioned at its end
                        // after the sender wrote it.
                        messageStream.Seek(0, SeekOrigin.Begin);
                        XmlDocument domMessage = new XmlDocument();
                        // With no resolver, loading does not fetch external DTDs or entities
                        // referenced by the message.
                        domMessage.XmlResolver = null;
                        domMessage.Load(messageStream);
                        foreach (XmlNode node in domMessage.DocumentElement.ChildNodes)
                        {
                            XmlElement el = node as XmlElement;
                            if (el != null)
                            {
                                string id = el.GetAttribute("Id");
                                if (!string.IsNullOrWhiteSpace(id))
                                {
                                    HtmlElement inEl = webView.Document.GetElementById(id);
                                    if (inEl != null)
                                    {
                                        switch (el.Name)
                                        {
                                        case "SetText":
                                            {
                                                string value = el.GetAttribute("Value");
                                                inEl.InnerText = value;
                                                break;
                                            }
                                        case "RemoveAttr":
                                            string attribute = el.GetAttribute("Attribute");
                                            inEl.SetAttribute(attribute, null);
                                            break;
                                        case "SetAttr":
                                            {
                                                string attribute2 = el.GetAttribute("Attribute");
                                                string value2 = el.GetAttribute("Value");
                                                inEl.SetAttribute(attribute2, value2);
                                                break;
                                            }
                                        case "Click":
                                            // Runs the element's click through the document, as a
                                            // user click would.
                                            inEl.InvokeMember("click");
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
                }
            }
            catch (Exception xcp)
            {
                ValvivexContainer.FailException(xcp, "UpdateDom", new StackTrace(true), null, null);
                throw;
            }
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-UpdateDom|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Case-insensitive substring test against a fixed list of prefixes and one bare word. A
        /// match anywhere counts, including inside a query string. Null or whitespace gives false.
        /// </summary>
        private static bool IsFraxUrl(string url)
        {
            bool value = false;

            if (!string.IsNullOrWhiteSpace(url))
            {
                string ul = url.ToLowerInvariant();
                value = ul.Contains("https://frax.shef.ac.uk/") || ul.Contains("https://www.fraxplus.org/")
                        || ul.Contains("healthplus")
                        || ul.Contains("https://eportal.cssz.cz/")
                        ;
            }

            return (value);
        }
        private static bool IsPdfUrl(string url)
        {
            // Only the URL's final characters are tested, so "a.PDF" counts but "a.pdf?page=2"
            // does not and falls through to the web view.
            return !string.IsNullOrWhiteSpace(url) && url.ToLowerInvariant().EndsWith(".pdf");
        }
        /// <summary>
        /// Checks only whether a fixed client key exists, under the local machine first and then
        /// the current user. Both are opened read-only, and no version is read.
        /// </summary>
        private static bool IsWebView2Deployed()
        {
            bool value = false;

            using (RegistryKey kl = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false))
            {
                value = (kl != null);
                if (!value)
                {
                    using (RegistryKey kc = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false))
                    {
                        value = (kc != null);
                    }
                }
            }

            return (value);
        }

        /// <summary>
        /// Returns the stored type and traces it, so logs show which branch each DOM call took.
        /// </summary>
        private ViewType DetermineViewType()
        {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+DetermineViewType|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
            ViewType r = this.viewType;
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-DetermineViewType|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), r));
            return (r);
        }
    }
}
