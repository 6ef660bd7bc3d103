/*
 * Creates the PDF reader control that WebviewControl shows PDF files in when no WebView2 runtime is installed, and
 * opens a file in it. The reader is an ActiveX control on Windows; here its stand-in PdfActiveX.PdfView.
 */
using System.Windows.Forms;
using PdfActiveX;

namespace WebView
{
    public static class PdfControlEx
    {
        public static Control CreateControl()
        {
            return new PdfView();
        }

        public static void Navigate(Control control, string url)
        {
            ((PdfView)control).LoadFile(url);
        }
    }
}
