// Stand-in for the enumerations and the annotation tool-tip of O2S.Components.PDFView4NET (commercial PDF component).
namespace O2S.Components.PDFView4NET
{
    public enum PDFZoomMode { NoZoom, FitToWidth, FitVisible, FullPage }

    public enum PDFPageLayout { SinglePage, OneColumn }

    public enum PDFPageMode { UseNone }

    public enum PDFGraphicEngine { GdiPlus }

    public enum PDFPageDisplayLayout { OneColumn }

    public enum PDFRenderingProgressDisplayMode { None }

    public enum UserInteractiveWorkMode { Selection }

    public class PDFAnnotationToolTip
    {
        public string Title { get; set; }
    }
}
