using System;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using O2S.Components.PDFView4NET;
using O2S.Components.PDFView4NET.Printing;
using Xunit;

namespace PDFView.Tests
{
    /// <summary>Printing with the PrintSettingsTemplate (needs a printer: .ci/run sets up CUPS with a PDF printer).</summary>
    public class PrintingTests
    {
        private static readonly string Sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.pdf");

        /// <summary>PrinterSettingsFactory as PDFViewControl creates it (the class is the part's own, not public).</summary>
        private static IDisposable Factory(PDFDocument document, PrintDialog dialog, string template)
        {
            var xml = new XmlDocument();
            if (template != null) xml.LoadXml(template);
            Type type = typeof(PDFViewControl).Assembly.GetType("PDFView.PrinterSettingsFactory");
            return (IDisposable)Activator.CreateInstance(type, document, dialog, xml);
        }

        private static T Get<T>(object factory, string property)
        {
            return (T)factory.GetType().GetProperty(property).GetValue(factory);
        }

        private static PDFDocument Document()
        {
            var document = new PDFDocument();
            document.Load(Sample);
            return document;
        }

        [Fact]
        public void Print_WithTemplate_PrintsTheTemplatesPagesToItsFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "pdfview-" + Guid.NewGuid().ToString("N") + ".ps");
            using (var v = new Viewer())
            {
                v.Control.SetPrintSettingsTemplate(
                    "<PrintSettings><FromPage>2</FromPage><ToPage>3</ToPage><PrintToFile>true</PrintToFile>" +
                    "<PrintFileName>" + file + "</PrintFileName><ShowDialog>false</ShowDialog></PrintSettings>");
                v.Control.ShowView(Sample);

                string failure = Viewer.WithDialog(() => v.Control.PDFPrintDocument(null));

                Assert.Null(failure);
                Assert.Equal(2, Regex.Matches(File.ReadAllText(file), "^%%Page: ", RegexOptions.Multiline).Count);
                File.Delete(file);
            }
        }

        [Fact]
        public void Template_MissingOrUnreadableValuesKeepThePrintersDefaults()
        {
            var defaults = new PrinterSettings();
            using (var factory = Factory(Document(), null,
                "<PrintSettings><Copies>many</Copies><ToPage>2</ToPage><Collate>true</Collate><ShowDialog>false</ShowDialog></PrintSettings>"))
            {
                PrinterSettings settings = Get<PrinterSettings>(factory, "PrinterSettings");
                Assert.False(Get<bool>(factory, "Canceled"));
                Assert.Equal(defaults.Copies, settings.Copies);
                Assert.Equal(defaults.PrinterName, settings.PrinterName);
                Assert.True(settings.Collate);
                Assert.Equal(PrintRange.SomePages, settings.PrintRange);
                Assert.Equal(1, settings.FromPage);
                Assert.Equal(2, settings.ToPage);
                Assert.Equal(3, settings.MaximumPage);
                Assert.Same(settings, Get<PDFPrintSettings>(factory, "PDFPrinterSettings").PrinterSettings);
            }
        }

        [Fact]
        public void Template_WithoutShowDialogFalse_AsksThePrintDialog_AndCancelStopsThePrint()
        {
            using (var dialog = new PrintDialog())
            {
                IDisposable factory = null;
                Viewer.WithDialog(() => factory = Factory(Document(), dialog, "<PrintSettings><Copies>2</Copies></PrintSettings>"));

                Assert.True(Get<bool>(factory, "Canceled"));
                Assert.Equal(2, dialog.PrinterSettings.Copies);
                Assert.Equal(PrintRange.AllPages, dialog.PrinterSettings.PrintRange);
            }
        }
    }
}
