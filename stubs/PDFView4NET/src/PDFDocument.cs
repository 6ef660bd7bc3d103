// Stand-in for O2S.Components.PDFView4NET.PDFDocument (commercial PDF component): holds a loaded PDF, hands page
// rendering to PDFium (Docnet.Core), reads bookmarks and file attachments with PDFsharp and prints through
// System.Drawing.Printing. The serial number is kept and not checked: the stand-in has no licence of its own.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using O2S.Components.PDFView4NET.Printing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;

namespace O2S.Components.PDFView4NET
{
    public class PDFDocument : Component
    {
        private byte[] _data;
        private readonly List<SizeF> _sizes = new List<SizeF>();

        public PDFDocument()
        {
            Pages = new PDFPageCollection(this);
        }

        public PDFDocument(IContainer container) : this()
        {
            container?.Add(this);
        }

        public string SerialNumber { get; set; }
        public PDFPageLayout PageLayout { get; set; }
        public PDFPageMode PageMode { get; set; }
        public bool DelayedLoadForFileAttachments { get; set; }
        public object Metadata { get; set; }
        public PDFPageCollection Pages { get; }
        public int PageCount => _sizes.Count;
        public PDFBookmarkCollection Bookmarks { get; } = new PDFBookmarkCollection();
        public PDFFileAttachmentCollection FileAttachments { get; } = new PDFFileAttachmentCollection();
        public List<PDFPageView> PDFPageViews { get; } = new List<PDFPageView>();

        /// <summary>Raised when a document is loaded or closed (the views refill themselves).</summary>
        internal event EventHandler DocumentChanged;

        public void Load(string fileName)
        {
            Load(File.ReadAllBytes(fileName));
        }

        public void Load(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            Load(ms.ToArray());
        }

        private void Load(byte[] data)
        {
            var sizes = new List<SizeF>();
            using (var reader = DocLib.Instance.GetDocReader(data, new PageDimensions(1.0)))
            {
                for (int i = 0; i < reader.GetPageCount(); i++)
                    using (var page = reader.GetPageReader(i))
                        sizes.Add(new SizeF(page.GetPageWidth(), page.GetPageHeight()));
            }
            _data = data;
            _sizes.Clear();
            _sizes.AddRange(sizes);
            ReadStructure(data);
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Save(string fileName)
        {
            if (_data == null) throw new InvalidOperationException("No document is loaded.");
            File.WriteAllBytes(fileName, _data);
        }

        public void Close()
        {
            if (_data == null) return;
            _data = null;
            _sizes.Clear();
            Bookmarks.Clear();
            FileAttachments.Clear();
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Prints the pages the printer settings ask for, each page fitted into the margins.</summary>
        public void Print(PDFPrintSettings settings)
        {
            if (_data == null) throw new InvalidOperationException("No document is loaded.");
            PrinterSettings ps = settings?.PrinterSettings ?? new PrinterSettings();
            int first = 0, last = PageCount - 1;
            if (ps.PrintRange == PrintRange.SomePages)
            {
                first = Math.Max(0, ps.FromPage - 1);
                last = Math.Min(PageCount - 1, ps.ToPage - 1);
            }
            using (var document = new PrintDocument())
            {
                document.PrinterSettings = ps;
                document.DocumentName = "PDF";
                int current = first;
                document.PrintPage += (s, e) =>
                {
                    using (Bitmap image = RenderPage(current, 150))
                    {
                        Rectangle area = e.MarginBounds;
                        float scale = Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height);
                        e.Graphics.DrawImage(image, area.X, area.Y, image.Width * scale, image.Height * scale);
                    }
                    current++;
                    e.HasMorePages = current <= last;
                };
                if (first <= last) document.Print();
            }
        }

        /// <summary>Page size in points.</summary>
        internal SizeF GetPageSize(int index) => _sizes[index];

        /// <summary>Renders one page on white at the given resolution.</summary>
        internal Bitmap RenderPage(int index, double dpi)
        {
            if (_data == null || index < 0 || index >= PageCount)
                throw new ArgumentOutOfRangeException(nameof(index));
            using (var reader = DocLib.Instance.GetDocReader(_data, new PageDimensions(Math.Max(dpi, 1) / 72.0)))
            using (var page = reader.GetPageReader(index))
            {
                int w = page.GetPageWidth(), h = page.GetPageHeight();
                byte[] bgra = page.GetImage(new NaiveTransparencyRemover(255, 255, 255));
                var bitmap = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < h; y++)
                    Marshal.Copy(bgra, y * w * 4, bits.Scan0 + y * bits.Stride, w * 4);
                bitmap.UnlockBits(bits);
                return bitmap;
            }
        }

        private void ReadStructure(byte[] data)
        {
            Bookmarks.Clear();
            FileAttachments.Clear();
            try
            {
                using (PdfDocument doc = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.ReadOnly))
                {
                    var pages = new List<PdfReference>();
                    foreach (PdfPage p in doc.Pages) pages.Add(p.Reference);
                    PdfDictionary outlines = doc.Internals.Catalog.Elements.GetDictionary("/Outlines");
                    ReadBookmarks(outlines?.Elements.GetDictionary("/First"), Bookmarks, pages);
                    var names = doc.Internals.Catalog.Elements.GetDictionary("/Names");
                    ReadAttachments(names?.Elements.GetDictionary("/EmbeddedFiles"));
                }
            }
            catch (Exception)
            {
                // a document PDFsharp can't read keeps its pages, without bookmarks and attachments
            }
        }

        /// <summary>The outline items from /First along /Next; the page is the first element of /Dest or of a GoTo action's /D.</summary>
        private static void ReadBookmarks(PdfDictionary item, PDFBookmarkCollection into, List<PdfReference> pages)
        {
            for (int guard = 0; item != null && guard < 10000; guard++)
            {
                PdfArray dest = item.Elements.GetArray("/Dest") ?? item.Elements.GetDictionary("/A")?.Elements.GetArray("/D");
                PdfReference page = dest != null && dest.Elements.Count > 0 ? dest.Elements[0] as PdfReference : null;
                var bookmark = new PDFBookmark(item.Elements.GetString("/Title"), page == null ? -1 : pages.IndexOf(page));
                ReadBookmarks(item.Elements.GetDictionary("/First"), bookmark.Bookmarks, pages);
                into.Add(bookmark);
                item = item.Elements.GetDictionary("/Next");
            }
        }

        private void ReadAttachments(PdfDictionary node)
        {
            if (node == null) return;
            PdfArray names = node.Elements.GetArray("/Names");
            if (names != null)
                for (int i = 0; i + 1 < names.Elements.Count; i += 2)
                {
                    PdfDictionary spec = names.Elements.GetDictionary(i + 1);
                    PdfDictionary file = spec?.Elements.GetDictionary("/EF")?.Elements.GetDictionary("/F");
                    if (file == null) continue;
                    string name = spec.Elements.GetString("/UF");
                    if (string.IsNullOrEmpty(name)) name = spec.Elements.GetString("/F");
                    if (string.IsNullOrEmpty(name)) name = names.Elements.GetString(i);
                    PdfDictionary param = file.Elements.GetDictionary("/Params");
                    DateTime? modified = null;
                    if (param != null && param.Elements.ContainsKey("/ModDate")) modified = param.Elements.GetDateTime("/ModDate", DateTime.MinValue);
                    byte[] content = file.Stream?.UnfilteredValue ?? new byte[0];
                    FileAttachments.Add(new PDFFileAttachment(name, spec.Elements.GetString("/Desc"), modified, content));
                }
            PdfArray kids = node.Elements.GetArray("/Kids");
            if (kids != null)
                for (int i = 0; i < kids.Elements.Count; i++)
                    ReadAttachments(kids.Elements.GetDictionary(i));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }

    public class PDFPageCollection
    {
        private readonly PDFDocument _document;

        internal PDFPageCollection(PDFDocument document)
        {
            _document = document;
        }

        public int Count => _document.PageCount;

        public PDFPage this[int index] => new PDFPage(_document, index);
    }

    public class PDFPage
    {
        private readonly PDFDocument _document;
        private readonly int _index;

        internal PDFPage(PDFDocument document, int index)
        {
            _document = document;
            _index = index;
        }

        public Bitmap ConvertToImage(double dpi) => _document.RenderPage(_index, dpi);
    }

    public class PDFBookmark
    {
        internal PDFBookmark(string title, int pageIndex)
        {
            Title = title;
            PageIndex = pageIndex;
        }

        public string Title { get; }
        public int PageIndex { get; }
        public PDFBookmarkCollection Bookmarks { get; } = new PDFBookmarkCollection();
    }

    public class PDFBookmarkCollection : List<PDFBookmark>
    {
    }

    public class PDFFileAttachment
    {
        internal PDFFileAttachment(string fileName, string description, DateTime? modificationDate, byte[] data)
        {
            FileName = fileName;
            Description = description;
            ModificationDate = modificationDate;
            Data = data;
        }

        public string FileName { get; }
        public string Description { get; }
        public DateTime? ModificationDate { get; }
        public byte[] Data { get; }
    }

    public class PDFFileAttachmentCollection : List<PDFFileAttachment>
    {
    }
}
