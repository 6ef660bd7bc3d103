/*
 * Turns images into PDFs and merges PDFs, exposed to COM callers as two independent methods that
 * share no state. ConvertImgToPdf makes a single-page PDF whose page matches the image's pixel
 * size with zero margins. It writes that PDF to Tmp, or to a .pdf beside the input, and returns
 * the output path, or "" on any exception. MergePDF copies every page of each comma-separated
 * input into one output file and returns the output path or a Czech error text.
 */
using System.IO;
using System.Runtime.InteropServices;

namespace ImgPdfDll
{
    /// <summary>
    /// The fixed GUID keeps the COM class identity stable, and AutoDual exposes the public methods
    /// through a dual interface.
    /// </summary>
    [Guid("FF5F3FA4-6118-4FD1-ABAA-9E2B8BC2F837")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class ImgPdfDll
    {
        [ComVisible(true)]
        public string ConvertImgToPdf(string Input, string Tmp)
        {
            //Proměnné
            string InFile = Input;
            // Only an empty Tmp selects the derived name; a null Tmp is kept as the path, so the
            // later write throws and the method returns "".
            string OutFile = "";
            //Cílový název souboru
            if (Tmp != "")
            {
                //Zadáno -> Tmp
                OutFile = Tmp;
            }
            else
            {
                //Cesta + nový název
                OutFile = Path.GetDirectoryName(Input) + "\\" + Path.GetFileNameWithoutExtension(InFile) + ".pdf";
            }
            //Převod
            try
            {
                iTextSharp.text.Rectangle ORec = null;
                // The bitmap is opened only to read its size and is disposed before iText opens
                // the file again; an 800x600 image gives an 800x600-point page.
                using (var ORecBitmSize = new System.Drawing.Bitmap(InFile))
                {
                    ORec = new iTextSharp.text.Rectangle(0, 0, ORecBitmSize.Width, ORecBitmSize.Height);
                }
                using (var MS = new MemoryStream())
                {
                    using (var doc = new iTextSharp.text.Document(ORec, 0, 0, 0, 0))
                    {
                        var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(doc, MS);
                        writer.SetFullCompression();
                        doc.Open();
                        var image = iTextSharp.text.Image.GetInstance(InFile);
                        doc.Add(image);
                        doc.Close();
                    }
                    // The PDF is assembled in memory and written to disk only after the document
                    // is closed, so a failure while building it creates no output file.
                    File.WriteAllBytes(OutFile, MS.ToArray());
                }
                return OutFile;
            }
            catch
            {
                //Chybový kód při nezdaru
                return "";
            }
        }

        [ComVisible(true)]
        public string MergePDF(string inFileNames, string OutFileName)
        {
            // Names are split on commas without trimming, so surrounding spaces stay in each path.
            string[] Transit = inFileNames.Split(',');
            iTextSharp.text.Document doc = new iTextSharp.text.Document();
            //Hlavní sloučený soubor
            try
            {
                using (var MS = new FileStream(OutFileName, FileMode.Create))
                {
                    iTextSharp.text.pdf.PdfCopy writer = new iTextSharp.text.pdf.PdfCopy(doc, MS);
                    if (writer == null)
                    {
                        return "Chyba - vytvoření objektu WRITER selhalo.";
                    }
                    doc.Open();
                    //Smyčka - Sloučení do hlavního souboru
                    foreach (string fileName in Transit)
                    {
                        // Pokud soubor neexistuje - nastal problém 
                        if (File.Exists(fileName) == false)
                        {
                            // A missing input ends the merge, and the output written so far is
                            // deleted.
                            writer.Close();
                            doc.Close();
                            if (File.Exists(OutFileName) == true)
                            {
                                //Mazání cílového souboru -> pokud už nějaký je
                                File.Delete(OutFileName);
                            }
                            return "Chyba - soubor nenalezen.";
                        }
                        iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(fileName);
                        reader.ConsolidateNamedDestinations();
                        // iText numbers pages from 1, so this runs through NumberOfPages
                        // inclusive.
                        for (int i = 1; i <= reader.NumberOfPages; i++)
                        {
                            iTextSharp.text.pdf.PdfImportedPage page = writer.GetImportedPage(reader, i);
                            writer.AddPage(page);
                        }
                        iTextSharp.text.pdf.PrAcroForm form = reader.AcroForm;
                        if (form != null)
                        {
                            // Form fields are copied only for inputs that have an AcroForm.
                            writer.CopyAcroForm(reader);
                        }
                        reader.Close();
                    }
                    writer.Close();
                    doc.Close();
                }
                return OutFileName;
            }
            catch
            {
                // Any exception ends here, including an unreadable input, and the partly written
                // output file is not removed.
                return "Chyba - sloučení dokumentů se nezdařilo.";
            }
        }
    }
}
