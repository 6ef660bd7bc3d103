// Stand-in for O2S.Components.PDFView4NET.PDFPageView (commercial PDF component): shows the current page of a
// PDFDocument at a zoom (percent) or fitted to the window; pages are rendered by PDFDocument (PDFium).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace O2S.Components.PDFView4NET
{
    public class PDFPageView : ScrollableControl
    {
        private PDFDocument _document;
        private int _pageNumber;
        private double _zoom = 100;
        private PDFZoomMode _zoomMode = PDFZoomMode.NoZoom;
        private Bitmap _image;
        private int _imagePage = -1;
        private double _imageZoom;

        public PDFPageView()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable, true);
            TabStop = true;
        }

        public event EventHandler<EventArgs> PageNumberChanged;

        public PDFAnnotationToolTip AnnotationToolTips { get; set; }
        public BorderStyle BorderStyle { get; set; }
        public double DefaultEllipseAnnotationBorderWidth { get; set; }
        public double DefaultInkAnnotationWidth { get; set; }
        public double DefaultRectangleAnnotationBorderWidth { get; set; }
        public bool DownscaleLargeImages { get; set; }
        public bool EnableRepeatedKeys { get; set; }
        public PDFGraphicEngine GraphicEngine { get; set; }
        public PDFPageDisplayLayout PageDisplayLayout { get; set; }
        public bool RenderPageOnZoomOut { get; set; }
        public Color RenderingProgressColor { get; set; }
        public PDFRenderingProgressDisplayMode RenderingProgressDisplay { get; set; }
        public Color RequiredFormFieldHighlightColor { get; set; }
        public bool SnapRectanglesToGrid { get; set; }
        public object SubstituteFonts { get; set; }
        public int VerticalPageSpacing { get; set; }
        public UserInteractiveWorkMode WorkMode { get; set; }

        public PDFDocument Document
        {
            get { return _document; }
            set
            {
                if (_document != null)
                {
                    _document.DocumentChanged -= OnDocumentChanged;
                    _document.PDFPageViews.Remove(this);
                }
                _document = value;
                if (_document != null)
                {
                    _document.DocumentChanged += OnDocumentChanged;
                    _document.PDFPageViews.Add(this);
                }
                OnDocumentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Zero-based number of the page shown.</summary>
        public int PageNumber
        {
            get { return _pageNumber; }
            set
            {
                int count = _document?.PageCount ?? 0;
                int page = Math.Max(0, Math.Min(value, count - 1));
                if (page == _pageNumber) return;
                _pageNumber = page;
                AutoScrollPosition = Point.Empty;
                UpdateView();
                PageNumberChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Point ScrollPosition
        {
            get { return new Point(-AutoScrollPosition.X, -AutoScrollPosition.Y); }
            set { AutoScrollPosition = value; }
        }

        /// <summary>Zoom in percent; in a fit mode the zoom that fits the page into the window.</summary>
        public double Zoom
        {
            get
            {
                if (_zoomMode == PDFZoomMode.NoZoom || _document == null || _document.PageCount == 0)
                    return _zoom;
                SizeF page = _document.GetPageSize(_pageNumber);
                double byWidth = (ClientSize.Width - 2 * Margin) * 72.0 / 96.0 / page.Width * 100;
                double byHeight = (ClientSize.Height - 2 * Margin) * 72.0 / 96.0 / page.Height * 100;
                double fit = _zoomMode == PDFZoomMode.FitToWidth ? byWidth : Math.Min(byWidth, byHeight);
                return Math.Max(1, fit);
            }
            set
            {
                _zoom = value;
                _zoomMode = PDFZoomMode.NoZoom;
                UpdateView();
            }
        }

        public PDFZoomMode ZoomMode
        {
            get { return _zoomMode; }
            set
            {
                _zoom = Zoom;
                _zoomMode = value;
                UpdateView();
            }
        }

        private new const int Margin = 8;

        public void GoToFirstPage() => PageNumber = 0;
        public void GoToPrevPage() => PageNumber = _pageNumber - 1;
        public void GoToNextPage() => PageNumber = _pageNumber + 1;
        public void GoToLastPage() => PageNumber = (_document?.PageCount ?? 1) - 1;

        private void OnDocumentChanged(object sender, EventArgs e)
        {
            _pageNumber = 0;
            _imagePage = -1;
            AutoScrollPosition = Point.Empty;
            UpdateView();
        }

        private void UpdateView()
        {
            if (_document == null || _document.PageCount == 0)
            {
                _image?.Dispose();
                _image = null;
                AutoScrollMinSize = Size.Empty;
                Invalidate();
                return;
            }
            double zoom = Zoom;
            if (_image == null || _imagePage != _pageNumber || Math.Abs(_imageZoom - zoom) > 0.01)
            {
                _image?.Dispose();
                _image = _document.RenderPage(_pageNumber, zoom * 96.0 / 100.0);
                _imagePage = _pageNumber;
                _imageZoom = zoom;
            }
            AutoScrollMinSize = new Size(_image.Width + 2 * Margin, _image.Height + 2 * Margin);
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_zoomMode != PDFZoomMode.NoZoom) UpdateView();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_image == null) return;
            int x = Math.Max(Margin, (ClientSize.Width - _image.Width) / 2) + AutoScrollPosition.X;
            int y = Margin + AutoScrollPosition.Y;
            e.Graphics.FillRectangle(Brushes.Gray, x + 3, y + 3, _image.Width, _image.Height);
            e.Graphics.DrawImage(_image, x, y, _image.Width, _image.Height);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (BorderStyle == BorderStyle.Fixed3D) ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Sunken);
            else if (BorderStyle == BorderStyle.FixedSingle) ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        /// <summary>The page keys (arrows, Home, End, Page Up/Down, with or without Ctrl/Alt) belong to the view.</summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Home:
                case Keys.End:
                case Keys.PageUp:
                case Keys.PageDown:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.PageDown) GoToNextPage();
            else if (e.KeyCode == Keys.PageUp) GoToPrevPage();
            base.OnKeyDown(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _image?.Dispose();
                _image = null;
            }
            base.Dispose(disposing);
        }
    }
}
