/*
 * Subclasses the library file attachments view and leaves its behavior unchanged.
 */
using O2S.Components.PDFView4NET;

namespace PDFView {
    class PDFFileAttachmentsView2 : PDFFileAttachmentsView {
    }
}
