// Stands in for the browser module VALVIVEXBrowser, which is not in the repository and is a renderer (Mono's
// WebBrowser renders no HTML). ShowBrowserStr shows a modal window with the start page's address taken from the
// configuration XML (the first element or attribute whose name holds "url" or "page"; else the root's text),
// and gives back how the window was closed as the result.
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace VALVIVEXBrowser
{
    public class ComStarter : IDisposable
    {
        public int ShowBrowserStr(string config, out string result)
        {
            string address = StartPage(XDocument.Parse(config).Root);
            using (var form = new Form { Text = "VALVIVEXBrowser", Width = 480, Height = 160, StartPosition = FormStartPosition.CenterScreen })
            {
                var label = new Label { Text = address, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
                var close = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
                form.Controls.Add(label);
                form.Controls.Add(close);
                form.AcceptButton = close;
                result = form.ShowDialog().ToString();
            }
            return 0;
        }

        static string StartPage(XElement root)
        {
            bool named(string name) => name.IndexOf("url", StringComparison.OrdinalIgnoreCase) >= 0
                                       || name.IndexOf("page", StringComparison.OrdinalIgnoreCase) >= 0;
            var element = root.DescendantsAndSelf().FirstOrDefault(e => named(e.Name.LocalName) && !e.HasElements);
            if (element != null)
                return element.Value;
            var attribute = root.DescendantsAndSelf().Attributes().FirstOrDefault(a => named(a.Name.LocalName));
            return attribute?.Value ?? root.Value;
        }

        public void Dispose()
        {
        }
    }
}
