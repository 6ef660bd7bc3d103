/*
 * Stand-in for the WebView2 (Edge) runtime's browser view, which runs on Windows only: a control that loads a page
 * (Page), runs scripts in it, keeps a zoom factor and reports each finished navigation. It renders no HTML: it
 * paints the page's title and text, scaled by the zoom factor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebView2Runtime
{
    public class CoreView : Control
    {
        private readonly Page page = new Page();
        private double zoomFactor = 1.0;

        public CoreView()
        {
            BackColor = Color.White;
        }

        /// <summary>Raised with the address when a navigation has finished.</summary>
        public event EventHandler<string> NavigationCompleted;

        public double ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException(nameof(value));
                zoomFactor = value;
                Invalidate();
            }
        }

        public void Navigate(string url)
        {
            page.Load(url);
            Invalidate();
            NavigationCompleted?.Invoke(this, url);
        }

        /// <summary>
        /// Runs a script in the page; its value as text, null for null or undefined. A script error stays with the
        /// page, as in a browser: the value is then null.
        /// </summary>
        public string ExecuteScript(string js)
        {
            try
            {
                return page.Evaluate(js);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("[WebView2Runtime] script error: " + e.Message);
                return null;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var font = new Font(FontFamily.GenericSansSerif, (float)(10 * zoomFactor)))
                e.Graphics.DrawString(page.Text, font, Brushes.Black, new RectangleF(4, 4, Width - 8, Height - 8));
        }
    }
}
