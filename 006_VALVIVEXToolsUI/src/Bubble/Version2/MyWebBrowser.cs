/*
 * The HTML view of the bubble. On Windows it is the IE control, zoomed through the optical zoom
 * command (ZoomLevel in percent) and copying through the copy command. Mono's WebBrowser renders
 * no HTML: there the view keeps the document text it is given and shows it as plain text in a
 * read-only box laid over the control (a plain stand-in for the HTML engine).
 * Exceptions from the completed-document handling are reported through
 * DocumentCompletedExceptionOccurred instead of being thrown into the message loop.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VALVIVEX.Tools.UI.Bubble.Version2
{
    internal class MyWebBrowser : WebBrowser
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        private int _zoomLevel = 100;
        private string _documentText = string.Empty;
        private TextBox _plainView;

        public MyWebBrowser()
        {
            if (IsMono)
            {
                _plainView = new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    BorderStyle = BorderStyle.None,
                    BackColor = Color.White,
                    ScrollBars = ScrollBars.Vertical,
                    TabStop = false,
                };
                Controls.Add(_plainView);
            }
        }

        public event ExceptionEventHandler DocumentCompletedExceptionOccurred;

        /// <summary>
        /// Zoom of the page in percent.
        /// </summary>
        public int ZoomLevel
        {
            get => _zoomLevel;
            set
            {
                _zoomLevel = value;
                ApplyZoom();
            }
        }

        /// <summary>
        /// The HTML of the document shown.
        /// </summary>
        public new string DocumentText
        {
            get => IsMono ? _documentText : base.DocumentText;
            set
            {
                _documentText = value ?? string.Empty;
                if (IsMono)
                {
                    _plainView.Text = ToPlainText(_documentText);
                    _plainView.SelectionLength = 0;
                }
                else
                {
                    base.DocumentText = value;
                }
            }
        }

        /// <summary>
        /// Text of the document without its markup, lines kept.
        /// </summary>
        public string PlainText => IsMono ? _plainView.Text : Document?.Body?.InnerText;

        /// <summary>
        /// Asks IE to show pages zoomed (IE 11 document mode for this program).
        /// </summary>
        public static void EnableWebBrowserZoom()
        {
            if (IsMono)
                return;
            try
            {
                var exe = System.IO.Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION"))
                {
                    if (key != null && key.GetValue(exe) == null)
                        key.SetValue(exe, 11001, RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Copies the selection to the clipboard.
        /// </summary>
        public void ExecCopy(bool showUI)
        {
            if (IsMono)
            {
                if (_plainView.SelectionLength == 0)
                    _plainView.SelectAll();
                _plainView.Copy();
                return;
            }
            Exec(OLECMDID.OLECMDID_COPY, showUI, null);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_plainView != null)
                _plainView.Bounds = ClientRectangle;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (_plainView != null)
                _plainView.Bounds = ClientRectangle;
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                base.OnDocumentCompleted(e);
                ApplyZoom();
            }
            catch (Exception ex)
            {
                var args = new ExceptionEventArgs(ex, new StackTrace(true));
                DocumentCompletedExceptionOccurred?.Invoke(this, args);
                if (!args.Handled)
                    throw;
            }
        }

        private void ApplyZoom()
        {
            if (IsMono)
            {
                var font = _plainView.Font;
                var size = Control.DefaultFont.SizeInPoints * 1.2f * _zoomLevel / 100f;
                if (size > 0 && Math.Abs(font.SizeInPoints - size) > 0.01f)
                    _plainView.Font = new Font(font.FontFamily, size, font.Style, GraphicsUnit.Point);
                return;
            }
            if (Document != null && ReadyState == WebBrowserReadyState.Complete)
                Exec(OLECMDID.OLECMDID_OPTICAL_ZOOM, false, _zoomLevel);
        }

        private void Exec(OLECMDID command, bool showUI, object input)
        {
            var target = ActiveXInstance as IOleCommandTarget;
            if (target == null)
                return;
            object output = null;
            int hr = target.Exec(IntPtr.Zero, command,
                showUI ? OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER : OLECMDEXECOPT.OLECMDEXECOPT_DONTPROMPTUSER, ref input, ref output);
            if (hr < 0)
                Marshal.ThrowExceptionForHR(hr);
        }

        internal static string ToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            var text = Regex.Replace(html, @"<(script|style|head)[^>]*>[\s\S]*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<(\w+)[^>]*class\s*=\s*""[^""]*\bhidden\b[^""]*""[^>]*>[\s\S]*?</\1\s*>", string.Empty, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>|</(p|div|tr|h\d|li|table)\s*>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</t[dh]\s*>", " ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]+>", string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @"[ \t]*\r\n[ \t]*", "\r\n");
            text = Regex.Replace(text, @"(\r\n){3,}", "\r\n\r\n");
            return text.Trim();
        }
    }
}
