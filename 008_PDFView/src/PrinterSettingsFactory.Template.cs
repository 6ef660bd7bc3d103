using System.Drawing.Printing;
using System.Windows.Forms;
using System.Xml;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;

namespace PDFView {
    partial class PrinterSettingsFactory {
        /// <summary>
        /// Nastavení tisku ze šablony (PrintSettingsTemplate), prvky pod kořenem:
        /// PrinterName, Copies, Collate, FromPage, ToPage, Landscape, PrintToFile, PrintFileName, ShowDialog (výchozí true).
        /// Chybějící prvek ponechá výchozí hodnotu tiskárny; při ShowDialog se nastavení potvrdí v dialogu tisku.
        /// </summary>
        public PrinterSettingsFactory(PDFDocument pdfDocument, PrintDialog printDialog, XmlDocument csp, PrinterSettings printerSettings) {
            this.pdfDocument = pdfDocument;
            var holder = new CspHolder { csp = csp };
            string printerName = GetOrDefault("PrinterName", ref holder);
            if (!string.IsNullOrEmpty(printerName)) {
                printerSettings.PrinterName = printerName;
            }
            printerSettings.Copies = (short)GetOrDefault("Copies", printerSettings.Copies, ref holder);
            printerSettings.Collate = GetOrDefault("Collate", printerSettings.Collate, ref holder);
            int pageCount = pdfDocument == null ? 0 : pdfDocument.PageCount;
            printerSettings.MinimumPage = 1;
            printerSettings.MaximumPage = System.Math.Max(1, pageCount);
            int fromPage = GetOrDefault("FromPage", 0, ref holder);
            int toPage = GetOrDefault("ToPage", 0, ref holder);
            if (fromPage > 0 || toPage > 0) {
                printerSettings.PrintRange = PrintRange.SomePages;
                printerSettings.FromPage = System.Math.Max(1, fromPage);
                printerSettings.ToPage = toPage > 0 ? toPage : pageCount;
            }
            printerSettings.DefaultPageSettings.Landscape = GetOrDefault("Landscape", printerSettings.DefaultPageSettings.Landscape, ref holder);
            printerSettings.PrintToFile = GetOrDefault("PrintToFile", printerSettings.PrintToFile, ref holder);
            string printFileName = GetOrDefault("PrintFileName", ref holder);
            if (!string.IsNullOrEmpty(printFileName)) {
                printerSettings.PrintFileName = printFileName;
            }
            if (GetOrDefault("ShowDialog", true, ref holder) && printDialog != null) {
                printDialog.AllowSomePages = true;
                printDialog.PrinterSettings = printerSettings;
                Canceled = printDialog.ShowDialog() != DialogResult.OK;
                printerSettings = printDialog.PrinterSettings;
            }
            PrinterSettings = printerSettings;
            PDFPrinterSettings = new PDFPrintSettings { PrinterSettings = printerSettings };
        }
    }
}
