/*
 * Extends the library page view so that Ctrl or Alt with Left, Right, Home or End turns pages, and
 * the mouse wheel turns pages in full-page zoom.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using O2S.Components.PDFView4NET;

namespace PDFView {
    [ComVisible(false), ClassInterface(ClassInterfaceType.None)]
    public class PDFPageView2 : PDFPageView {
        protected override void OnKeyDown(KeyEventArgs e) {
            // Each handled combination sets SuppressKeyPress and returns early, so the base
            // handler never sees it; keys without Ctrl or Alt fall through to the base handler.
            if ((e.Control || e.Alt) && (e.KeyCode == Keys.Left)) {
                e.SuppressKeyPress = true;
                GoToPrevPage();
                return;
            }

            if ((e.Control || e.Alt) && (e.KeyCode == Keys.Right)) {
                e.SuppressKeyPress = true;
                GoToNextPage();
                return;
            }

            if ((e.Control || e.Alt) && (e.KeyCode == Keys.Home)) {
                e.SuppressKeyPress = true;
                GoToFirstPage();
                return;
            }

            if ((e.Control || e.Alt) && (e.KeyCode == Keys.End)) {
                e.SuppressKeyPress = true;
                GoToLastPage();
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e) {
            // Only full-page zoom uses the wheel to change pages; every other zoom mode keeps the
            // base wheel handling.
            if (ZoomMode == PDFZoomMode.FullPage) {
                // A negative Delta, for example -120 for one notch rolled toward the user, goes to
                // the next page; a positive or zero Delta goes back.
                if (e.Delta < 0) {
                    GoToNextPage();
                    return;
                }
                GoToPrevPage();
                return;
            }
            base.OnMouseWheel(e);
        }
    }
}
