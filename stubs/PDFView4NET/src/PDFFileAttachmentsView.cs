// Stand-in for O2S.Components.PDFView4NET.PDFFileAttachmentsView (commercial PDF component): the files attached to a
// PDFDocument as a list (name, description, modification date, size); the columns are the caller's.
using System;
using System.Windows.Forms;

namespace O2S.Components.PDFView4NET
{
    public class PDFFileAttachmentsView : ListView
    {
        private PDFDocument _document;

        public PDFFileAttachment SelectedFileAttachment { get; set; }

        public PDFDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null) _document.DocumentChanged -= OnDocumentChanged;
                _document = value;
                if (_document != null) _document.DocumentChanged += OnDocumentChanged;
                OnDocumentChanged(this, EventArgs.Empty);
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            BeginUpdate();
            Items.Clear();
            SelectedFileAttachment = null;
            if (_document != null)
                foreach (PDFFileAttachment attachment in _document.FileAttachments)
                {
                    var item = new ListViewItem(attachment.FileName) { Tag = attachment };
                    item.SubItems.Add(attachment.Description ?? "");
                    item.SubItems.Add(attachment.ModificationDate?.ToString("g") ?? "");
                    item.SubItems.Add(attachment.Data.Length.ToString());
                    Items.Add(item);
                }
            EndUpdate();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            SelectedFileAttachment = SelectedItems.Count > 0 ? SelectedItems[0].Tag as PDFFileAttachment : null;
            base.OnSelectedIndexChanged(e);
        }
    }
}
