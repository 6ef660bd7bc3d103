/*
 * Holds PDF and system printer settings built from a document, a print dialog and an optional XML
 * settings document. The public constructor passes new system printer settings to a four-argument
 * overload and then stores the document. The GetOrDefault helpers read node text by XPath and fall
 * back when the node is absent or its text does not parse.
 */
using System.Runtime.InteropServices;
using System.Xml;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;
using System;

namespace PDFView {
    [ComVisible(false)]
    partial class PrinterSettingsFactory : IDisposable {
        private PDFDocument pdfDocument {
            get;
            set;
        }
        public PDFPrintSettings PDFPrinterSettings { get; private set; }
        public System.Drawing.Printing.PrinterSettings PrinterSettings { get; private set; }
        public bool Canceled { get; internal set; }

        public PrinterSettingsFactory(PDFDocument pdfDocument, System.Windows.Forms.PrintDialog printDialog, XmlDocument csp) : this(pdfDocument, printDialog, csp, new System.Drawing.Printing.PrinterSettings()) {
            this.pdfDocument = pdfDocument;
        }
        /// <summary>
        /// Dispose clears the three references and releases nothing else.
        /// </summary>
        public void Dispose() {
            pdfDocument = null;
            PDFPrinterSettings = null;
            PrinterSettings = null;
        }

        /// <summary>
        /// For example, node text "2" yields 2, while text "two", a missing node or a null csp
        /// yields defaultValue.
        /// </summary>
        private static int GetOrDefault(string xpath, int defaultValue, ref CspHolder holder) {
            var result = defaultValue;
            if (holder.csp?.DocumentElement?.SelectSingleNode(xpath) != null) {
                if (int.TryParse(holder.csp.DocumentElement.SelectSingleNode(xpath).InnerText, out int val)) {
                    result = val;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns null rather than a default when csp, its root element or the node is missing.
        /// </summary>
        private static string GetOrDefault(string xpath, ref CspHolder holder) {
            return holder.csp?.DocumentElement?.SelectSingleNode(xpath)?.InnerText;
        }
        /// <summary>
        /// Uses bool.TryParse, so "true" and "False" parse, but "1" yields defaultValue.
        /// </summary>
        private static bool GetOrDefault(string xpath, bool defaultValue, ref CspHolder holder) {
            var result = defaultValue;
            if (holder.csp?.DocumentElement?.SelectSingleNode(xpath) != null) {
                if (bool.TryParse(holder.csp.DocumentElement.SelectSingleNode(xpath).InnerText, out bool val)) {
                    result = val;
                }
            }
            return result;
        }

        [StructLayout(LayoutKind.Auto)]
        private struct CspHolder {
            public XmlDocument csp;
        }
    }
}
