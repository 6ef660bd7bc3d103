/*
 * Stand-in for the PDF reader ActiveX control (Windows only) that 010's PdfControlEx hosts: it opens a PDF from a
 * path or a file:// address, counts its pages (the "/Type /Page" objects) and paints the file's name and page count.
 * It renders no page.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PdfActiveX
{
    public class PdfView : Control
    {
        public PdfView()
        {
            BackColor = Color.DimGray;
        }

        /// <summary>The file shown, or null.</summary>
        public string FileName { get; private set; }

        public int PageCount { get; private set; }

        public void LoadFile(string url)
        {
            string path = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : url;
            string content = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(path));
            if (!content.StartsWith("%PDF-"))
                throw new InvalidDataException("Not a PDF file: " + path);
            PageCount = Regex.Matches(content, @"/Type\s*/Page(?![a-zA-Z])").Count;
            FileName = path;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (FileName != null)
                e.Graphics.DrawString(Path.GetFileName(FileName) + " (" + PageCount + ")", Font, Brushes.White, 4, 4);
        }
    }
}
