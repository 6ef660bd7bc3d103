// Stand-in for O2S.Components.PDFView4NET.Printing.PDFPrintSettings (commercial PDF component): the printer settings a print uses.
using System.Drawing.Printing;

namespace O2S.Components.PDFView4NET.Printing
{
    public class PDFPrintSettings
    {
        public PrinterSettings PrinterSettings { get; set; } = new PrinterSettings();
    }
}
