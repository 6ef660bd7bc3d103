/*
 * Keeps a user-set description and document date for a file, and falls back to the file's shell
 * metadata (subject, file name, creation date) when they are unset. File operations copy, move,
 * delete, open or convert the underlying file. The import and scan methods show a modal dialog,
 * then pass its result to Init(Document), which copies that result's path, description and date
 * into this instance. When a dialog is not confirmed, Init(null) still runs: it resets the
 * description and date but leaves the bound path unchanged. Init(string) resets the description
 * and date before rebinding the shell path through the base class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

namespace DocumentServer
{
    [Guid("ECE471BC-0C52-3666-BE73-E73536D49153")]
    [ProgId("DocumentServer.DocumentDummy")]
    public class Document : ShellInfo
    {
        /// <summary>
        /// When null, DocumentDate falls back to the file's creation date. The constructors leave
        /// it null; any Init overload sets it.
        /// </summary>
        private DateTime? _date;
        private string _desc;

        public Document()
        {
        }
        public Document(string path=null) : base (path)
        {
        }
        /// <summary>
        /// The base constructor copies the cached shell state. Description is copied as resolved,
        /// fallbacks included, so the copy keeps that text fixed. _date is not copied, so the
        /// copy's DocumentDate falls back to its file's creation date.
        /// </summary>
        public Document(Document doc) : base(doc)
        {
            Description = doc.Description;
        }

        #region properties
        public string Description
        {
            // Resolves in order: explicit text, then the shell Subject, then the file name. For
            // example, with no text and no subject, "C:\docs\a.pdf" gives "a.pdf".
            get {
                string ret = _desc;

                // An empty string counts as unset, so clearing the text brings back the fallbacks.
                if( ret == "" ) ret = null;
                if( ret == null ) ret = FileSubject;
                if( ret == null ) ret = PathFile;

                // Never returns null, so callers can concatenate without checks.
                if( ret == null ) ret = "";

                return ret;
            }
            set {
                _desc = value;
            }
        }
        public DateTime DocumentDate
        {
            get {
                if( _date == null ) return FileDateCreated;
                return (DateTime)_date;
            }
            set { _date = value; }
        }
        /// <summary>
        /// Prefixes the description with "dd.MM.yyyy " (trailing space included) when a date is set
        /// and is not today. A date of today, or no date, adds no prefix.
        /// </summary>
        public string Label
        {
            get
            {
                string ret;

                ret = "";

                if( _date != null )
                {
                    // Comparing yyyyMMdd strings ignores the time of day, so any time today counts
                    // as today.
                    ret = ( ((DateTime)_date).ToString("yyyyMMdd")) == ( DateTime.Today.ToString( "yyyyMMdd" ) ) ? ""
                        : ( ((DateTime)_date).ToString( "dd.MM.yyyy " ) );
                }

                string desc;
                desc = Description;
                if( desc == null ) desc = "";

                // Description stops at an empty Subject without trying the file name. Here an
                // empty result falls through to PathFile. For example, Subject "" on "C:\x\b.pdf"
                // gives "b.pdf".
                if( desc == "" ) desc = FileSubject;
                if( desc == null ) desc = "";

                if( desc == "" ) desc = PathFile;
                if( desc == null ) desc = "";

                desc = ret + desc;

                return desc;
            }
        }
        #endregion

        /// <summary>
        /// Works on the two given paths, not on this document's file. Any failure, such as an
        /// unreadable image or a bad destination, returns false. The using block releases the
        /// source file, which Image.FromFile keeps open while the image lives.
        /// </summary>
        public bool ConvertImgToJpg(string path, string dest)
        {
            try
            {
                using (Image img = Image.FromFile(path))
                {
                    img.Save(dest, ImageFormat.Jpeg);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        public bool CopyFile(string path)
        {
            bool ret = true;

            // File.Copy without overwrite throws when the destination exists, so any existing
            // target is removed first. Other copy errors propagate; the method returns true only
            // if no exception was thrown.
            if (File.Exists(path))
                File.Delete(path);

            File.Copy(Path, path);

            return ret;
        }

        /// <summary>
        /// Returns true only when a file existed and was deleted. Init() then resets the
        /// description and date, but the instance stays bound to the deleted path.
        /// </summary>
        public bool DeleteFile()
        {
            bool ret = false;
            string path = Path;

            if (File.Exists( path ) )
            {
                File.Delete( path );
                ret = true;
            }

            Init(); 

            return ret;
        }
        /// <summary>
        /// The return value reports only whether the dialog was confirmed with OK, not whether its
        /// result could be loaded.
        /// </summary>
        public bool ExecImporter(string title=null, string profile=null)
        {
            ImporterForm imput = new ImporterForm(title, profile);
            imput.ShowDialog();
            Document result = null;

            bool ret = false;

            if (imput.DialogResult == DialogResult.OK)
            {
                result = imput.Result;
                ret = true;
            }

            // When the dialog is cancelled, result is null, which only resets the description and
            // date.
            Init(result);
            return ret;
        }
        public bool ImportFile(string title=null, string filter=null, string dir=null)
        {
            ImportForm imput = new ImportForm(title, filter, dir);
            imput.ShowDialog();
            Document result = null;

            bool ret = false;

            if (imput.DialogResult == DialogResult.OK)
            {
                result = imput.Result;
                ret = true;
            }
            
            Init(result);
            return ret;
        }
        /// <summary>
        /// Resets to no explicit description and today's date, so Label drops the date prefix.
        /// </summary>
        public bool Init()
        {
            Description = null;
            DocumentDate = DateTime.Today;
            
            return true;
        }
        public bool Init(string path)
        {
            Init();
            // Returns whether the shell could resolve the path.
            return base.Init(path);
        }
        public bool Init(Document doc)
        {
            bool ret = false;

            // The cast forces a reference comparison; the overloaded ShellInfo == would call
            // Equals and re-resolve shell items.
            if (doc == (Object)null)
            {
                Init();
            }
            else
            {
                // The description and date are copied only when the other document's path
                // resolves. Otherwise Init(string) has already reset them and the method returns
                // false.
                if (Init(doc.Path))
                {
                    Description = doc.Description;
                    DocumentDate = doc.DocumentDate;
                    ret = true;
                }
            }

            return ret;
        }
        /// <summary>
        /// Copies then deletes instead of moving. If the copy throws, the source is left in place.
        /// base.Init rebinds to the new path and keeps this document's description and date.
        /// </summary>
        public bool MoveFile(string path)
        {

            bool ret = true;

            if( File.Exists( path ) ) File.Delete( path );

            File.Copy( Path, path );
            File.Delete( Path );

            base.Init( path );

            return ret;
        }

        public bool OpenDocument()
        {
            try
            {
                // Opens the file with its associated application; any launch failure returns
                // false.
                System.Diagnostics.Process.Start(Path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool ScannAsImg(string title = null, WiaScanner scanner = null)
        {
            ScanForm scanForm = new ScanForm(title, scanner);
            scanForm.ShowDialogImgScan(null);
            
            Document result = null;
            bool ret = false;

            if (scanForm.DialogResult == DialogResult.OK)
            {
                result = scanForm.Result;
                ret = true;
            }

            Init(result);
            return ret;
        }
        public bool ScannAsPdf(string title = null, WiaScanner scanner = null)
        {
            ScanForm scanForm = new ScanForm(title, scanner);
            // Passes the current description to the PDF scan dialog.
            scanForm.ShowDialogPdfScan(null, Description);
            
            Document result = null;
            bool ret = false;

            if (scanForm.DialogResult == DialogResult.OK)
            {
                result = scanForm.Result;
                ret = true;
            }

            Init( result );
            return ret;
        }
    }
}
