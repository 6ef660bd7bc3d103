// Stand-in for O2S.Components.PDFView4NET.PDFPageThumbnailView (commercial PDF component): the pages of a
// PDFDocument as small pictures one under another; a click selects a page.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace O2S.Components.PDFView4NET
{
    public class PDFPageThumbnailView : ScrollableControl
    {
        private const int Spacing = 8;
        private PDFDocument _document;
        private int[] _selected = new int[0];
        private readonly List<Bitmap> _thumbnails = new List<Bitmap>();
        private int _thumbnailWidth;

        public PDFPageThumbnailView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
            TabStop = true;
        }

        public bool ShowPageNumbers { get; set; }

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

        public int[] SelectedPages
        {
            get { return _selected; }
            set
            {
                _selected = value ?? new int[0];
                if (_selected.Length > 0 && _thumbnails.Count > _selected[0])
                {
                    Rectangle r = ThumbnailBounds(_selected[0]);
                    if (r.Top < 0 || r.Bottom > ClientSize.Height)
                        AutoScrollPosition = new Point(0, r.Top - AutoScrollPosition.Y - Spacing);
                }
                Invalidate();
            }
        }

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            foreach (Bitmap b in _thumbnails) b.Dispose();
            _thumbnails.Clear();
            _thumbnailWidth = 0;
            _selected = new int[0];
            Fill();
        }

        private void Fill()
        {
            int width = Math.Max(16, ClientSize.Width - 2 * Spacing - SystemInformation.VerticalScrollBarWidth);
            if (_document == null || _document.PageCount == 0 || width == _thumbnailWidth && _thumbnails.Count > 0)
            {
                Invalidate();
                return;
            }
            foreach (Bitmap b in _thumbnails) b.Dispose();
            _thumbnails.Clear();
            int height = 0;
            for (int i = 0; i < _document.PageCount; i++)
            {
                double dpi = width * 72.0 / _document.GetPageSize(i).Width;
                Bitmap thumbnail = _document.RenderPage(i, dpi);
                _thumbnails.Add(thumbnail);
                height += thumbnail.Height + Spacing + (ShowPageNumbers ? Font.Height : 0);
            }
            _thumbnailWidth = width;
            AutoScrollMinSize = new Size(0, height + Spacing);
            Invalidate();
        }

        private Rectangle ThumbnailBounds(int index)
        {
            int y = Spacing + AutoScrollPosition.Y;
            for (int i = 0; i < index; i++)
                y += _thumbnails[i].Height + Spacing + (ShowPageNumbers ? Font.Height : 0);
            return new Rectangle(Spacing, y, _thumbnails[index].Width, _thumbnails[index].Height);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Visible && ClientSize.Width > 0) Fill();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < _thumbnails.Count; i++)
            {
                Rectangle r = ThumbnailBounds(i);
                if (r.Bottom < 0 || r.Top > ClientSize.Height) continue;
                e.Graphics.DrawImage(_thumbnails[i], r);
                bool selected = Array.IndexOf(_selected, i) >= 0;
                using (var pen = new Pen(selected ? SystemColors.Highlight : Color.Gray, selected ? 3 : 1))
                    e.Graphics.DrawRectangle(pen, r);
                if (ShowPageNumbers)
                    TextRenderer.DrawText(e.Graphics, (i + 1).ToString(), Font, new Point(r.Left, r.Bottom + 1), ForeColor);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            for (int i = 0; i < _thumbnails.Count; i++)
                if (ThumbnailBounds(i).Contains(e.Location))
                {
                    SelectedPages = new[] { i };
                    break;
                }
            base.OnMouseDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (Bitmap b in _thumbnails) b.Dispose();
                _thumbnails.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
