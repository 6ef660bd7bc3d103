using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text.pdf;
using Xunit;

namespace ImgPdfDll.Tests
{
    public sealed class ImgPdfDllTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "imgpdf-" + Guid.NewGuid().ToString("N"));
        readonly ImgPdfDll _dll = new ImgPdfDll();

        public ImgPdfDllTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        string MakeImage(string name, int width, int height, ImageFormat format)
        {
            var path = Path.Combine(_dir, name);
            using (var bmp = new Bitmap(width, height))
            using (var g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 5, 5, width / 2, height / 2);
                bmp.Save(path, format);
            }
            return path;
        }

        // A two-page PDF with one filled text field (an AcroForm).
        string MakeFormPdf(string name)
        {
            var path = Path.Combine(_dir, name);
            using (var fs = new FileStream(path, FileMode.Create))
            {
                var doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4);
                var writer = PdfWriter.GetInstance(doc, fs);
                doc.Open();
                doc.Add(new iTextSharp.text.Paragraph("first"));
                var field = new TextField(writer, new iTextSharp.text.Rectangle(100, 600, 300, 630), "jmeno") { Text = "Novak" };
                writer.AddAnnotation(field.GetTextField());
                doc.NewPage();
                doc.Add(new iTextSharp.text.Paragraph("second"));
                doc.Close();
            }
            return path;
        }

        [Fact]
        public void ConvertImgToPdf_WritesOnePagePdfSizedToTheImage()
        {
            var png = MakeImage("pic.png", 320, 200, ImageFormat.Png);
            var output = Path.Combine(_dir, "out.pdf");

            Assert.Equal(output, _dll.ConvertImgToPdf(png, output));

            var reader = new PdfReader(output);
            Assert.Equal(1, reader.NumberOfPages);
            var size = reader.GetPageSize(1);
            Assert.Equal(320f, size.Width);
            Assert.Equal(200f, size.Height);
            var xobjects = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            Assert.NotNull(xobjects);
            reader.Close();
        }

        [Fact]
        public void ConvertImgToPdf_WithoutTmp_WritesBesideTheInput_AndReturnsEmptyOnError()
        {
            var jpg = MakeImage("photo.jpg", 64, 48, ImageFormat.Jpeg);

            var output = _dll.ConvertImgToPdf(jpg, "");
            try
            {
                Assert.Equal(Path.GetDirectoryName(jpg) + "\\photo.pdf", output);
                Assert.True(File.Exists(output));
            }
            finally
            {
                File.Delete(output);
            }

            var notImage = Path.Combine(_dir, "notes.txt");
            File.WriteAllText(notImage, "not an image");
            Assert.Equal("", _dll.ConvertImgToPdf(notImage, Path.Combine(_dir, "bad.pdf")));
            Assert.Equal("", _dll.ConvertImgToPdf(Path.Combine(_dir, "missing.png"), Path.Combine(_dir, "bad.pdf")));
        }

        [Fact]
        public void MergePDF_JoinsAllPagesInOrder_AndKeepsTheForm()
        {
            var imagePdf = _dll.ConvertImgToPdf(MakeImage("pic.png", 300, 150, ImageFormat.Png), Path.Combine(_dir, "pic.pdf"));
            var formPdf = MakeFormPdf("form.pdf");
            var output = Path.Combine(_dir, "merged.pdf");

            Assert.Equal(output, _dll.MergePDF(imagePdf + "," + formPdf + "," + imagePdf, output));

            var reader = new PdfReader(output);
            Assert.Equal(4, reader.NumberOfPages);
            Assert.Equal(300f, reader.GetPageSize(1).Width);
            Assert.Equal(iTextSharp.text.PageSize.A4.Width, reader.GetPageSize(2).Width);
            Assert.Equal(iTextSharp.text.PageSize.A4.Width, reader.GetPageSize(3).Width);
            Assert.Equal(300f, reader.GetPageSize(4).Width);
            Assert.NotNull(reader.AcroForm);
            Assert.Contains("jmeno", reader.AcroFields.Fields.Keys);
            reader.Close();
        }

        [Fact]
        public void MergePDF_ReportsMissingOrBrokenInput()
        {
            var imagePdf = _dll.ConvertImgToPdf(MakeImage("pic.png", 50, 50, ImageFormat.Png), Path.Combine(_dir, "pic.pdf"));
            var output = Path.Combine(_dir, "merged.pdf");

            Assert.Equal("Chyba - soubor nenalezen.", _dll.MergePDF(imagePdf + "," + Path.Combine(_dir, "none.pdf"), output));
            Assert.False(File.Exists(output));

            var broken = Path.Combine(_dir, "broken.pdf");
            File.WriteAllText(broken, "this is no PDF");
            Assert.Equal("Chyba - sloučení dokumentů se nezdařilo.", _dll.MergePDF(imagePdf + "," + broken, output));
        }
    }
}
