/*
 * Subclasses the library bookmarks view and leaves its behavior unchanged.
 */
using O2S.Components.PDFView4NET;

namespace PDFView {
    class PDFBookmarksView2 : PDFBookmarksView {
    }
}
