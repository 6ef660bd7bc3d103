/*
 * Turns arrow, Home and End keys pressed in the thumbnail view into page moves on the document's
 * first page view.
 */
using System.Windows.Forms;
using O2S.Components.PDFView4NET;

namespace PDFView {
    class PDFPageThumbnailView2 : PDFPageThumbnailView {
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e) {
            // Index 0 assumes the document has at least one page view attached.
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up)
                Document.PDFPageViews[0].GoToPrevPage();
            else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down)
                Document.PDFPageViews[0].GoToNextPage();
            else if (e.KeyCode == Keys.Home)
                Document.PDFPageViews[0].GoToFirstPage();
            else if (e.KeyCode == Keys.End)
                Document.PDFPageViews[0].GoToLastPage();

            // The base handler still runs for every key, including the ones just handled.
            base.OnPreviewKeyDown(e);
        }
    }
}
