/*
 * Wraps a WIA scanner device for COM callers and reads or writes its scan settings through
 * _getprop and _setprop by numeric property id. Assigning Device resets intent, DPI and page
 * format. The scan window is handled in millimetres and converted to pixels with the current DPI,
 * so DPI must be set before the window. Scanning runs through _scan, which selects a scanner if
 * needed, transfers one image and passes it to _convert. _ScanToPic returns that image as a
 * System.Drawing image, and _ScanToPdf also appends it as a page to a PdfSharp document, while
 * ScannAsImg and ScannToPdf hand the work to ScanForm and return its Document.
 */
using System;
using WIA;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using CommonDialog = WIA.CommonDialog;

namespace DocumentServer
{
    [ProgId("DocumentServer.WiaScanner")]
    [Guid("D2904F08-4154-4574-B872-1989163F3001")]
    public partial class WiaScanner: IWiaScanner
    {
        /// <summary>
        /// Active WIA device; null means no scanner is chosen, which IsNotSelected reports and most
        /// members check.
        /// </summary>
        private WIA.Device _device;
        /// <summary>
        /// Konstruktor třídy
        /// </summary>
        /// <param name="scanner">Skener</param>
        public WiaScanner(Device scanner= null)
        {
            // Goes through the Device setter, so init_props runs even when scanner is null.
            this.Device = scanner;
        }
        /// <summary>
        /// Světlost skenování
        /// </summary>
        public int Brightness
        {
            get
            {
                object val = null;
                _getprop(6154, ref val);
                return (int)val;
            }
            set
            {
                _setprop(6154, value);
            }
        }
        /// <summary>
        /// Barevnost (datový typ skenování) dle WiaColorDepth
        /// </summary>
        public int ColorDepth
        {
            get
            {
                object val = null;
                _getprop(4103, ref val);
                return (int)val;
            }
            set
            {
                _setprop(4103, value);
            }
        }
        /// <summary>
        /// Kontrast skenování
        /// </summary>
        public int Contrast
        {
            get
            {
                object val = null;
                _getprop(6155, ref val);
                return (int)val;
            }
            set
            {
                _setprop(6155, value);
            }
        }
        /// <summary>
        /// Popis skeneru, výběr a nastavení
        /// </summary>
        public string Description
        {
            get
            {
                if (this.IsNotSelected) return "";
                string s = "";
                // The wording follows Intent, which is derived from ColorDepth rather than read
                // from the intent property; other intent values add no prefix. Example: colour at
                // 300 DPI on A4 gives "Barevný obrázek, 300 Dpi, A4".
                switch ((WiaIntent)this.Intent)
                {
                    case WiaIntent.Color: s += "Barevný obrázek, ";break;
                    case WiaIntent.Shadow: s += "Obrázek ve stupních šedi, "; break;
                    case WiaIntent.BlackWhite: s += "Černobílý - text, "; break;
                }

                s += this.Dpi.ToString() + " Dpi";
                s += ", " + ((WiaPageSize)this.PageFormat).ToString();
                return s;
            }
        }
        /// <summary>
        /// Device a jeho nastavení
        /// </summary>
        public WIA.Device Device
        {
            get { return this._device; }
            set 
            { 
                // Every assignment, including null from SelectScanner, runs init_props, so a newly
                // chosen device starts at intent 0, 300 DPI and A4.
                this._device = value;
                this.init_props();
            }
        }
        /// <summary>
        /// Vrací první položku 
        /// </summary>
        public WIA.Item DeviceItem
        {
            get
            {
                try
                {
                    if (Device == null) return null;
                    // WIA collections are 1-based, so index 1 is the first item; any exception,
                    // such as on a device without items, yields null.
                    return this.Device.Items[1]; 
                }
                catch { return null; }
            }
        }
        /// <summary>
        /// Standardní jméno skeneru
        /// </summary>
        public string DeviceName
        {
            get
            {
                if (this.Device == null) return null;
                // Returns the value of the first property with id 7 as a string, or null when
                // there is no such property or its value is not a string.
                foreach (WIA.Property prop in this.Device.Properties)
                {
                    if (prop.PropertyID == 7)
                        return prop.Value as string;
                }
                return null;
            }
        }
        /// <summary>
        /// DPI
        /// </summary>
        public int Dpi
        {
            get
            {
                object val = null;
                _getprop(6147, ref val);
                // Reading also copies the value of id 6147 into id 6148, so the two ids are equal
                // after any read; the setter writes both.
                if (val != null) _setprop(6148, val);
                return (int)val;
            }
            set 
            {
                _setprop(6147, value);
                _setprop(6148, value);
            }
        }
        public int Intent { 
            get {
                // Derived from ColorDepth: BlackWhite and B_A map to BlackWhite, Shadow maps to
                // Shadow, and every other depth maps to Color.
                switch ((WiaColorDepth)this.ColorDepth)
                {
                    case WiaColorDepth.BlackWhite: return (int)WiaIntent.BlackWhite;
                    case WiaColorDepth.B_A: return (int)WiaIntent.BlackWhite;
                    case WiaColorDepth.Shadow: return (int)WiaIntent.Shadow;
                    default: return (int)WiaIntent.Color;
                    }
            }
            set { 
                // Writes id 6146 first, then sets ColorDepth to match; any value other than
                // BlackWhite or Shadow selects the Color depth.
                _setprop(6146, value);
                switch ((WiaIntent)value)
                {
                    case WiaIntent.BlackWhite: this.ColorDepth = (int)WiaColorDepth.BlackWhite; break;
                    case WiaIntent.Shadow: this.ColorDepth = (int)WiaColorDepth.Shadow; break;
                    default: this.ColorDepth = (int)WiaColorDepth.Color; break;
                }
            }
        }
        /// <summary>
        /// Je skener s ADF a je připraven ke skenování (je položen dokument)
        /// </summary>
        public bool IsFeederReady { 
            get
            {
                // False without a feeder; otherwise true when a property with id 3087 has its
                // lowest bit set, e.g. a value of 3 gives true and 2 gives false.
                if (!this.IsFeeder) return false;
                foreach (WIA.Property prop in this.Device.Properties)
                {
                    if (prop.PropertyID ==3087)
                    {
                        if ((int)((UInt32)Convert.ToInt32(prop.Value) & 1) != 0) return true;
                    }
                }
                return false;    
            }
        }
        /// <summary>
        /// Byl vybrán nějaký skener
        /// </summary>
        public bool IsNotSelected
        {
            get
            {
                if (Device == null) return true;
                return false;
            }
        }
        /// <summary>
        /// Č. formátu stránky dle WiaPageSize
        /// </summary>
        public int PageFormat {
            get
            {
                object val = null;
                _getprop(3097, ref val);
                return (int)val;
            }
            set
            {
                // Reading Dpi here also aligns id 6148 with id 6147 before the format and the
                // window are written.
                int _d = this.Dpi;
                _setprop(3097, value);
                //jako by ignoroval nastavení formátu a nastavoval ručně
                switch ((WiaPageSize)value)
                {
                    // The window is written in millimetres and converted with the current DPI; at
                    // 300 DPI the A4 width of 209 mm becomes (int)(209*300/25.4) = 2468 pixels.
                    case WiaPageSize.A4: this.ViewRect = new RectangleF(0, 0, 209, 296); break; 
                    case WiaPageSize.Letter: this.ViewRect = new RectangleF(0, 0, 215.9f, 279.4f); break; 
                    case WiaPageSize.A5: this.ViewRect = new RectangleF(0, 0, 148, 210); break; 
                    case WiaPageSize.A6: this.ViewRect = new RectangleF(0, 0, 105, 148); break; 
                    case WiaPageSize.B5: this.ViewRect = new RectangleF(0, 0, 176, 250); break; 
                    case WiaPageSize.B6: this.ViewRect = new RectangleF(0, 0, 125, 176); break; 
                    // Custom leaves the scan window as it was; formats not listed get a 209x296 mm
                    // window offset by 1 mm.
                    case WiaPageSize.Custom: break; 
                    default: this.ViewRect = new RectangleF(1, 1, 209, 296); break; 
                }
            }
        }
        /// <summary>
        /// RectangleF představující okno pro skenování v mm
        /// </summary>
        public RectangleF ViewRect
        {
            get
            {
                // Each edge is read in pixels and converted back as pixels / DPI * 25.4; 2468
                // pixels at 300 DPI read back as about 208.95 mm, so a round trip can lose up to
                // one pixel.
                object l = -1; object t = -1; object w = -1; object h = -1;
                float dpi = this.Dpi;
                _getprop(6149, ref l);
                _getprop(6150, ref t);
                _getprop(6151, ref w);
                _getprop(6152, ref h);
                return new RectangleF((int)l / dpi * 25.4f,(int)t / dpi * 25.4f, (int)w / dpi * 25.4f, (int)h / dpi * 25.4f);
            }
            set
            {
                object l = -1; object t = -1; object w = -1; object h = -1;
                float dpi = this.Dpi;
                // Millimetres become pixels as mm * DPI / 25.4, truncated toward zero; a Letter
                // width of 215.9 mm at 300 DPI gives exactly 2550.
                l = (int)(value.X * dpi / 25.4f);
                t = (int)(value.Y * dpi / 25.4f);
                w = (int)(value.Width * dpi / 25.4f);
                h = (int)(value.Height * dpi / 25.4f);
                _setprop(6149, l);
                _setprop(6150, t);
                _setprop(6151, w);
                _setprop(6152, h);
            }
        }
        /// <summary>
        /// Lze skenovat pouze s podavačem
        /// </summary>
        internal bool IsFeeder
        {
            get
            {
                // False with no device; otherwise true as soon as a property with id 3088 has its
                // lowest bit set.
                if (this.Device == null) return false;
                foreach (WIA.Property prop in this.Device.Properties)
                {
                    if (prop.PropertyID == 3088)
                    {
                        if ((int)((UInt32)Convert.ToInt32(prop.Value) & 1) != 0) return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Vybere nainstalovaný skener, vrací null, pokud nevybral
        /// </summary>
        /// <returns></returns>
        public static WiaScanner SelectWiaScanner()
        {
            CommonDialog Dialog = new CommonDialog();
            WIA.Device dev = null;
            try
            {
                // Offers scanner-type devices only. With its cancel-error flag off, a cancelled
                // dialog returns null, while an exception shows a message and also gives null.
                dev = Dialog.ShowSelectDevice(WiaDeviceType.ScannerDeviceType, false, false);
                if (dev == null) return null;
                return new WiaScanner(dev);
            }
            catch
            {
                MessageBox.Show("Skener není k dospozici - zapněte skener.", "Volba skeneru");
                return null;
            }
        }
        /// <summary>
        /// Zobrazí dialog skeneru a vrací získaný obrázek.
        /// </summary>
        /// <param name="frm">GUID formátu obrázku WIA</param>
        /// <returns></returns>
        public WIA.ImageFile AcquireImageDialog(string frm ="{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}")
        {
            // Selection is offered once; if the user still chooses none, nothing is acquired and
            // null is returned.
            if(this.IsNotSelected) this.SelectScanner();
            if(this.IsNotSelected) return null;
            CommonDialog Dialog = new CommonDialog();
            // The format id frm goes straight to WIA's acquire dialog, which shows its own common
            // UI.
            return Dialog.ShowAcquireImage(WiaDeviceType.ScannerDeviceType, WiaImageIntent.UnspecifiedIntent, WiaImageBias.MaximizeQuality, 
                frm, false, true, false);
        }
        /// <summary>
        /// Volá ScanForm, kde nastavím parametry a který vrací naskenovaný obrázek jako Document
        /// </summary>
        /// <param name="title">Texy okna s formou</param>
        /// <returns></returns>
        public Document ScannAsImg(string title=null, string path=null)
        {
            if (title == null) title = "Skenování obrázku";
            ScanForm form = new ScanForm(title, this);
            form.ShowDialogImgScan();
            Document fromview = null;
            // A Document comes back only when the form closes with OK, otherwise null; when a path
            // is given, the file is moved there before returning.
            if (form.DialogResult == DialogResult.OK)
            {
                fromview = form.Result;
                if(path!=null) fromview.MoveFile(path);
            }
            return fromview;

        }
        /// <summary>
        /// Volá ScanForm, kde nastavím parametry a které vrací dokument Pdf
        /// </summary>
        /// <param name="path">Soubor, do kterého přesouvám výsledná data, pokud null, soubor nepřesouvám</param>
        /// <param name="title">Texy okna s formou</param>
        /// <returns></returns>
        public Document ScannToPdf(string title = null,string path=null)
        {
            if (title == null) title = "Skenování do Pdf";
            ScanForm form = new ScanForm(title, this);
            // Unlike ScannAsImg, this opens the form through plain ShowDialog with no owner.
            form.ShowDialog(null);
            Document fromview = null;
            if (form.DialogResult == DialogResult.OK)
            {
                fromview = form.Result;
                if (path != null) fromview.MoveFile(path);
            }
            return fromview;
        }
        /// <summary>
        /// Vybere nainstalovaný skener, vrací false, pokud nevybral
        /// výsledkem je nastavený Device
        /// </summary>
        /// <returns></returns>
        public bool SelectScanner()
        {
            CommonDialog Dialog = new CommonDialog();
            // Cleared first so the catch can tell a failure before any device was assigned (the
            // generic message) from one after assignment (the exception text is shown).
            this.Device=null;
            try
            {
                // Unlike SelectWiaScanner, devices of any type are offered.
                this.Device = Dialog.ShowSelectDevice(WiaDeviceType.UnspecifiedDeviceType, false, false);
                if (this.Device == null) return false;
                return true;
            }
            catch (Exception ex)
            {
                if(this.Device ==null)
                    MessageBox.Show("Skener není k dospozici - zapněte skener.", "Volba skeneru");
                else
                    MessageBox.Show(ex.Message, "Volba skeneru");
                return false;
            }
        }
        /// <summary>
        /// Zobrazí dialog nastavení položky skeneru
        /// Pokud skener není zvolen, otevře dialog zvolení
        /// </summary>
        /// <returns></returns>
        public bool SetupDialog()
        {
            if (this.IsNotSelected) this.SelectScanner();
            if (this.IsNotSelected) return false;
            CommonDialog Dialog = new CommonDialog();
            // Opens the property dialog for DeviceItem, the same first item that _scan transfers
            // from.
            Dialog.ShowItemProperties(this.DeviceItem, false);
            return true;
        }
        /// <summary>
        /// Vrací popis skeneru
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            if (this.IsNotSelected) return "";
            string s = this.Description;
            // Appends the window in whole millimetres as left x top x width x height; A4 at 300
            // DPI reads back as 208.95 by 295.99 mm and prints 0x0x209x296 mm.
            s += ", "
                + Math.Round(this.ViewRect.Left) + "x" 
                + Math.Round(this.ViewRect.Top) + "x" 
                + Math.Round(this.ViewRect.Width) + "x" 
                +Math.Round(this.ViewRect.Height) + " mm";
            s += ", Světlost:" + this.Brightness.ToString() + ", Kontrast:" + this.Contrast.ToString();
            s += ", DataTyp:" + this.ColorDepth.ToString();
            return s;
        }

        #region scan
        /// <summary>
        /// Skenuje dokment a převede ho na PDF do PdfDocument(PdfSharp.Pdf.PdfDocument) potvrzen image přeskenování v dokumentu
        /// </summary>
        /// <param name="frm">formát skenování</param>
        /// <param name="image">skenovaný obrázek</param>
        /// <param name="pdf">výsledný dokument</param>
        /// <returns></returns>
        internal Image _ScanToPdf(string frm,  ref PdfSharp.Pdf.PdfDocument pdf,  WIA.ImageFile image=null)
        {
            try
            {
                // When no image is passed, one is scanned. The pdf is created on first use and
                // passed by ref, so repeated calls add one page each to the same document.
                if (image == null) image = this._scan(frm);
                image = this._convert(image, frm);
                // The image goes through a temporary file because XImage.FromFile loads from disk;
                // that file is deleted once the page is drawn.
                string f = this._save_to_file(image);
                if (pdf == null) pdf = new PdfSharp.Pdf.PdfDocument();
                PdfSharp.Pdf.PdfPage page = pdf.Pages.Add();
                PdfSharp.Drawing.XGraphics gfx = PdfSharp.Drawing.XGraphics.FromPdfPage(page);
                PdfSharp.Drawing.XImage ximage = PdfSharp.Drawing.XImage.FromFile(f);
                // Draw the image
                PdfSharp.Drawing.XUnit width = page.Width;
                // Height keeps the image's aspect ratio at full page width; e.g. a 2400x3600 pixel
                // scan on a page 600 units wide is drawn 900 units high.
                PdfSharp.Drawing.XUnit height = width / ximage.PixelWidth * ximage.PixelHeight;
                gfx.DrawImage(ximage, 0d, 0d, width, height);
                // Dispose the graphics and the image
                gfx.Dispose(); gfx = null;
                ximage.Dispose(); ximage = null;
                page.Close();
                System.IO.File.Delete(f);
                // The returned image is decoded from the converted WIA bytes, not from the PDF.
                // Any exception in these steps returns null, and a page already added to pdf stays
                // there.
                return System.Drawing.Image.FromStream(new System.IO.MemoryStream( (byte[])image.FileData.get_BinaryData()));
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// scanns to pic as image File Data
        /// </summary>
        /// <param name="frm"></param>
        /// <param name="image"></param>
        /// <returns></returns>
        internal Image _ScanToPic(string frm, WIA.ImageFile image = null)
        {
            try
            {//naskenuj
                // Same scan-and-convert path as _ScanToPdf without the PDF step; any exception
                // gives null.
                if (image == null) image = this._scan(frm);
                //konvertuj
                image = this._convert(image, frm);
                return System.Drawing.Image.FromStream(
                    new System.IO.MemoryStream((byte[])image.FileData.get_BinaryData()));
            }
            catch
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Nastaví výchozí nastavení parametrů
        /// </summary>
        private void init_props()
        {
            // Dpi is set before PageFormat because the PageFormat setter converts the A4 window to
            // pixels with the current DPI.
            this.Intent = 0;
            this.Dpi = 300;
            this.PageFormat = (int)WiaPageSize.A4;
        }

        /// <summary>
        /// Save imageFile do dočasného souboru nebo zadaného souboru s příponou image.FileExtension
        /// </summary>
        /// <param name="img">ImageFile</param>
        /// <param name="f">Název souboru, null nebo "" pro dočasný soubor</param>
        /// <returns>Vrací název dočasného nebo zadaného souboru s příponou formátu</returns>
        private string _save_to_file(WIA.ImageFile img,string f=null)
        {
            if (f == null) f = "";
            if (f == "")//file specification is empty
            {
                // GetTempFileName creates an empty file to reserve a name; the file is deleted so
                // only the name is reused.
                f = Path.GetTempFileName();// vytvoří dočasný soubor
                File.Delete(f);//smaže prázdný dočansý soubor
            }
            // The extension is replaced with the image's own, compared case-sensitively; e.g. a
            // temporary name ending in .tmp with FileExtension "png" keeps its directory and base
            // name and ends in .png.
            if(Path.GetExtension(f)!="." + img.FileExtension)
                f = Path.GetDirectoryName(f) + "\\" + Path.GetFileNameWithoutExtension(f) + "." + img.FileExtension;
            img.SaveFile(f);
            return f;
        }

        #region Scanners
        /// <summary>
        /// Skenuje dokment do ImageFile - je předvolen ImageFile i tento se vrací
        /// </summary>
        /// <param name="frm">formát skenování</param>
        /// <returns></returns>
        private WIA.ImageFile _scan(string frm)
        {
            if(this.IsNotSelected) this.SelectScanner();
            // If selection is declined, nothing is scanned and null is returned.
            if(this.IsNotSelected) return  null;
            try
            {
                CommonDialog Dialog = new CommonDialog();
                WIA.ImageFile img = null;
                try
                {
                    // ShowTransfer is called with its cancel-error flag set, so a cancel or a
                    // device error raises an exception and leads to the retry below.
                    img = Dialog.ShowTransfer(
                       this.DeviceItem, frm, true) as WIA.ImageFile;
                }
                catch
                {
                    // One retry: the user selects a scanner again and the transfer is repeated; a
                    // second failure reaches the outer catch and returns null.
                    this.SelectScanner();
                    img = Dialog.ShowTransfer(
                        this.DeviceItem, frm, true) as WIA.ImageFile;
                }
                
                // The transfer result passes through _convert here, and _ScanToPic and _ScanToPdf
                // call _convert again on what this returns.
                return this._convert(img, frm);
            }
            catch
            {
                return null;
            }
        }
        #endregion 
    }
}
