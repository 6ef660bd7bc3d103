// Stand-in for O2S.Components.PDFView4NET.PDFBookmarksView (commercial PDF component): the bookmarks (outline) of a
// PDFDocument as a tree; choosing one shows its page in the PDFPageView.
using System;
using System.Windows.Forms;

namespace O2S.Components.PDFView4NET
{
    public class PDFBookmarksView : TreeView
    {
        private PDFDocument _document;

        public PDFPageView PageView { get; set; }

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
            Nodes.Clear();
            if (_document != null)
                foreach (PDFBookmark bookmark in _document.Bookmarks)
                    Nodes.Add(CreateNode(bookmark));
            EndUpdate();
        }

        private static TreeNode CreateNode(PDFBookmark bookmark)
        {
            var node = new TreeNode(bookmark.Title) { Tag = bookmark };
            foreach (PDFBookmark child in bookmark.Bookmarks)
                node.Nodes.Add(CreateNode(child));
            return node;
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (e.Node?.Tag is PDFBookmark bookmark && bookmark.PageIndex >= 0 && PageView != null)
                PageView.PageNumber = bookmark.PageIndex;
        }
    }
}
