/*
 * Wraps a Windows shell item identified by its parsing name, using the Windows API Code Pack.
 * _init resolves that name once and caches the path, display name, parent, file/folder flags and
 * validity. Property readers and writers, Icon, Thumbnail and IsValid resolve a fresh ShellObject
 * on each access through _shellobject and dispose it afterwards; that getter also rewrites
 * _parsingname and _isvalid. Thumbnail tries a PDF render, then the shell thumbnail, then Word or
 * Excel automation. Equality compares the parsing names of items that currently resolve. Most
 * failures are swallowed and surface as null, "" or false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

using System.Windows.Forms;

using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using Office = Microsoft.Office.Interop;
using O2S.Components.PDFView4NET;

namespace DocumentServer
{
    [Guid("595F3E8C-52C6-3D89-AA3A-0BA1084A176D")]
    public class ShellInfo
    {
        public const string RegistryKey = @"Software\MelviLix\DocumentServer";

        /// <summary>
        /// Bit flags for IShellItemImageFactory.GetImage; they combine with bitwise OR.
        /// </summary>
        [Flags]
        enum SIIGBF
        {
            SIIGBF_RESIZETOFIT = 0x00,
            SIIGBF_BIGGERSIZEOK = 0x01,
            SIIGBF_MEMORYONLY = 0x02,
            SIIGBF_ICONONLY = 0x04,
            SIIGBF_THUMBNAILONLY = 0x08,
            SIIGBF_INCACHEONLY = 0x10,
            SIIGBF_CROPTOSQUARE = 0x20,
            SIIGBF_WIDETHUMBNAILS = 0x40,
            SIIGBF_ICONBACKGROUND = 0x80,
            SIIGBF_SCALEUP = 0x100
        }

        /// <summary>
        /// Win32 attribute and SHGetFileInfo flag values. TypeName combines FILE_ATTRIBUTE_NORMAL
        /// with SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME, so the file itself need not exist.
        /// </summary>
        const uint FILE_ATTRIBUTE_ARCHIVE = 0x20;
        const uint FILE_ATTRIBUTE_COMPRESSED = 0x800;
        const uint FILE_ATTRIBUTE_DEVICE = 0x40;
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        const uint FILE_ATTRIBUTE_ENCRYPTED = 0x4000;
        const uint FILE_ATTRIBUTE_HIDDEN = 0x2;
        const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        const uint FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x2000;
        const uint FILE_ATTRIBUTE_OFFLINE = 0x1000;
        const uint FILE_ATTRIBUTE_READONLY = 0x1;
        const uint FILE_ATTRIBUTE_REPARSE_POINT = 0x400;
        const uint FILE_ATTRIBUTE_SPARSE_FILE = 0x200;
        const uint FILE_ATTRIBUTE_SYSTEM = 0x4;
        const uint FILE_ATTRIBUTE_TEMPORARY = 0x100;
        const uint FILE_ATTRIBUTE_VIRTUAL = 0x10000;
        const uint SHGFI_ATTRIBUTES = 0x000000800;
        const uint SHGFI_ATTR_SPECIFIED = 0x00020000;
        const uint SHGFI_DISPLAYNAME = 0x00000200;
        const uint SHGFI_EXETYPE = 0x00002000;
        const uint SHGFI_ICON = 0x000000100;
        const uint SHGFI_ICONLOCATION = 0x000001000;
        const uint SHGFI_LARGEICON = 0x000000000;
        const uint SHGFI_LINKOVERLAY = 0x00008000;
        const uint SHGFI_OPENICON = 0x000000002;
        const uint SHGFI_PIDL = 0x000000008;
        const uint SHGFI_SELECTED = 0x00010000;
        const uint SHGFI_SHELLICONSIZE = 0x000000004;
        const uint SHGFI_SMALLICON = 0x000000001;
        const uint SHGFI_SYSICONINDEX = 0x00004000;
        const uint SHGFI_TYPENAME = 0x000000400;
        const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;

        /// <summary>
        /// Cached by _init or copied by _clone. _isvalid is also overwritten on every _shellobject
        /// access.
        /// </summary>
        bool _isfile;
        bool _isfold;
        bool _isvalid;
        string _name;
        string _parent;
        string _parsingname;
        string _path;
        /// <summary>
        /// _init resets this to null; _clone shares the same reference.
        /// </summary>
        Dictionary<string, object> _props;

        /// <summary>
        /// Field order and the fixed string sizes (260 and 80 characters) must match the native
        /// SHFILEINFO layout that SHGetFileInfo fills.
        /// </summary>
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes; [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName; [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        #region internal funcitons
        /// <summary>
        /// Each access creates a new ShellObject that the caller must dispose. A null or empty
        /// parsing name yields null and leaves the item invalid.
        /// </summary>
        ShellObject _shellobject
        {
            get
            {
                _isvalid = false;
                if( _parsingname == null )
                {
                    _parsingname = "";
                }

                try
                {
                    ShellObject ret = null;

                    if( _parsingname != "" )
                    {
                        // Two specific parsing names are resolved through KnownFolders rather than
                        // ShellObject.FromParsingName.
                        switch( _parsingname )
                        {
                            case "::{323CA680-C24D-4099-B94D-446DD2D7249E}":
                                ret = (ShellObject)KnownFolders.Favorites;
                                break;
                            case "::{22877A6D-37A1-461A-91B0-DBDA5AAEBC99}":
                                ret = (ShellObject)KnownFolders.Recent;
                                _isvalid = true;
                                break;
                            default:
                                ret = ShellObject.FromParsingName( _parsingname );
                                _isvalid = true;
                                break;
                        }
                        // Replaces the stored name with the shell's canonical form, so later
                        // lookups and equality checks compare normalised names.
                        _parsingname = ret.ParsingName;
                        _isvalid = true;
                    }

                    return ret;
                }
                catch
                {
                    // Any resolution failure, such as a missing file, yields null and marks the
                    // item invalid.
                    _isvalid = false;
                    return null;
                }
            }
        }
        #endregion

        #region constructor
        public ShellInfo() { _init(); }
        public ShellInfo(string path = null) { _init( path ); }
        public ShellInfo(ShellObject obj)
        {
            _init( obj.ParsingName );
        }
        public ShellInfo(IKnownFolder kfl)
        {
            _init( ((ShellObject)kfl).ParsingName );
        }
        /// <summary>
        /// Copies the cached state without asking the shell again, so the copy is valid exactly as
        /// the source was when last checked.
        /// </summary>
        public ShellInfo(ShellInfo shi)
        {
            _clone( shi );

        }
        #endregion

        #region properties

        public string FileAuthor
        {
            get
            {
                // Returns null when the property is missing or cannot be read, because
                // _get_property returns null on any failure.
                return _get_property( "System.Author", "" ) as string;
            }
            set
            {
                _set_property( "System.Author", value );
            }
        }
        public string FileCategory
        {
            get
            {
                return _get_property( "System.Category", "" ) as string;
            }
            set
            {
                _set_property( "System.Category", value );
            }
        }
        public string FileComments
        {
            get
            {
                return _get_property( "System.Comment", "" ) as string;
            }
            set
            {
                _set_property( "System.Comment", value );
            }
        }
        public string FileCompany
        {
            get
            {
                return _get_property( "System.Company", "" ) as string;
            }
            set
            {
                _set_property( "System.Company", value );
            }
        }
        public DateTime FileDateCreated
        {
            get
            {
                // A missing value becomes default(DateTime), which is DateTime.MinValue.
                return (DateTime)( _get_property( "System.DateCreated", default( DateTime ) ) ?? default( DateTime ) );
            }
            set
            {
                _set_property( "System.DateCreated", value );
            }
        }
        public DateTime FileDateModified
        {
            get
            {
                return (DateTime)( _get_property( "System.DateModified", default( DateTime ) ) ?? default( DateTime ) );
            }
            set
            {
                _set_property( "System.DateModified", value );
            }
        }
        public string FileExtension
        {
            get
            {
                // Lower-cased; for example, "C:\x\Report.PDF" gives ".pdf". When Path is null,
                // GetExtension returns null, ToLower throws, and the catch returns "".
                try { return System.IO.Path.GetExtension( Path ).ToLower(); }
                catch { return ""; }
            }
        }
        public string FileName
        {
            get
            {
                try { return System.IO.Path.GetFileNameWithoutExtension( Path ); }
                catch { return ""; }
            }
        }
        public string FileSubject
        {
            get
            {
                return _get_property( "System.Subject", "" ) as string;
            }
            set
            {
                _set_property( "System.Subject", value );
            }
        }
        public string FileTag
        {
            get
            {
                return _get_property( "System.Tag", "" ) as string;
            }
            set
            {
                _set_property( "System.Tag", value );
            }
        }
        public string FileTitle
        {
            get
            {
                return _get_property( "System.Title", "" ) as string;
            }
            set
            {
                _set_property( "System.Title", value );
            }
        }
        public string FileType
        {
            get
            {
                return _get_property( "System.Type", "" ) as string;
            }
            set
            {
                _set_property( "System.Type", value );
            }
        }
        
        public System.Drawing.Icon Icon
        {
            get
            {
                System.Drawing.Icon ret = null;
                string ext=FileExtension;

                // Files other than .bmp take the quick ExtractAssociatedIcon route; if it fails,
                // the result stays null without trying the shell.
                if( IsFile && ext != ".bmp" )
                {
                    // Pokusíme se rychle vytáhnout ikonu

                    try
                    {
                        ret = System.Drawing.Icon.ExtractAssociatedIcon( Path );
                    }
                    catch { }


                    return ret;
                }
                else
                {
                    // Získáme přes Shell


                    using( ShellObject shobj = _shellobject )
                    {
                        try
                        {
                            shobj.Thumbnail.FormatOption = ShellThumbnailFormatOption.IconOnly;
                            using( Bitmap bmp = shobj.Thumbnail.Bitmap )
                            {
                                bmp.MakeTransparent();
                                // GetHicon creates an unmanaged icon handle. The clone owns its
                                // own copy, which lets DestroyIcon free the handle in the finally
                                // block without invalidating the returned icon.
                                IntPtr hicon = bmp.GetHicon();
                                try
                                {
                                    using( System.Drawing.Icon tmp = System.Drawing.Icon.FromHandle( hicon ) )
                                    {
                                        ret = (System.Drawing.Icon)tmp.Clone();
                                    }
                                }
                                finally
                                {
                                    DestroyIcon( hicon );
                                }
                            }
                        }
                        catch { }
                    }

                return ret;
                }
            }
        }

        public bool IsFile
        {
            get
            {
                return _isfile;
            }
        }
        public bool IsFolder
        {
            get { return _isfold; }
        }
        /// <summary>
        /// Disposing a freshly resolved object refreshes _isvalid, so the result reflects whether
        /// the item exists now, not when it was created.
        /// </summary>
        public bool IsValid
        {
            get
            {
                using( ShellObject shobj = _shellobject )
                {
                    // pokud jsem nadefinoval cestu, ale nemohl jsem ji najít, je neplatná
                }

                return _isvalid;
            }
        }
        
        public string Name
        {
            get { return _name; }
        }
        public string Parent
        {
            get
            {
                return _parent;
            }
        }
        public string ParsingName
        {
            get { return _parsingname; }
        }
        /// <summary>
        /// Full file-system path set by _init. It is null when unresolved or when GetFullPath
        /// rejects the shell's parsing name.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }
        }
        public string PathDir
        {
            get
            {
                try { return System.IO.Path.GetDirectoryName( Path ); }
                catch { return ""; }
            }
        }
        public string PathFile
        {
            get
            {
                try { return System.IO.Path.GetFileName( Path ); }
                catch { return ""; }
            }
        }

        public ShellProperties Properties
        {
            get
            {
                ShellProperties ret = null;
                using ( ShellObject shobj = _shellobject )
                {
                    try
                    {
                        ret = shobj.Properties;
                    }
                    catch { }
                }

                return ret;
            }
        }

        /// <summary>
        /// Only "" stops early; a null Path continues and each source fails in its own try. Order
        /// of sources: PDF render, shell thumbnail, then Office automation for Word/HTML or Excel.
        /// </summary>
        public Image Thumbnail
        {
            get {
                if( Path == "" ) return null;

                Image ret = null;

                if( ret == null && FileExtension == ".pdf" )
                {
                    ret = _PdfThumbNail( Path );
                }
                
                if( ret==null )
                {
                    using( ShellObject shobj = _shellobject )
                    {
                        try
                        {
                            shobj.Thumbnail.AllowBiggerSize = true;
                            // ThumbnailOnly stops the shell from returning an icon in place of a
                            // thumbnail, so a file type without a thumbnail handler falls through
                            // to the Office routes.
                            shobj.Thumbnail.FormatOption = ShellThumbnailFormatOption.ThumbnailOnly;
                            ret = shobj.Thumbnail.ExtraLargeBitmap;
                        }
                        catch { }
                    }
                }

                if( ret == null )
                {
                    string ext = FileExtension;

                    if( ext == ".doc" || ext == ".docx" || ext == ".html" )
                    {
                        ret = _WordThumbNail( Path );
                    }
                    else if( ext == ".xls" || ext == ".xlsx" )
                    {
                        ret = _ExcelThumbNail( Path );
                    }
                }

                return ret;
            }
        }

        /// <summary>
        /// Starts a Word instance and creates a new document from the file as its template, so the
        /// source file is not modified. It reads a page's metafile bits into an Image, and on
        /// failure returns null.
        /// </summary>
        private Image _WordThumbNail( string path )
        {
            Image ret = null;

            try
            {
                object missingValue = System.Type.Missing;

                Microsoft.Office.Interop.Word._Application app = new Microsoft.Office.Interop.Word.Application();
                Microsoft.Office.Interop.Word._Document doc = null;

                try
                {
                    doc = new Microsoft.Office.Interop.Word.Document();
                    object filename = path;

                    try
                    {
                        doc = app.Documents.Add(
                            Template: ref filename,
                            NewTemplate: ref missingValue,
                            DocumentType: ref missingValue,
                            Visible: ref missingValue
                        );

                        // just get the first page
                        foreach( Microsoft.Office.Interop.Word.Window window in doc.Windows )
                        {
                            foreach( Microsoft.Office.Interop.Word.Pane pane in window.Panes )
                            {
                                // Word page collections are 1-based. The break leaves only this
                                // page loop, so with one window and one pane the result is the
                                // first page.
                                for( int i = 1; i <= pane.Pages.Count; i++ )
                                {
                                    object imgbytes = pane.Pages[i].EnhMetaFileBits;
                                    try
                                    {
                                        using( var ms = new System.IO.MemoryStream( (byte[])imgbytes ) )
                                        {
                                            ret = System.Drawing.Image.FromStream( ms );
                                            break;
                                        }
                                    }
                                    catch { }
                                }
                                ;
                            }
                        }
                    }
                    finally
                    {
                        // Closes the document and quits Word even if reading fails, so no Word
                        // instance stays running after this call.
                        doc.Close( SaveChanges: ref missingValue,
                            OriginalFormat: ref missingValue,
                            RouteDocument: ref missingValue );
                    }
                }
                finally
                {
                    app.Quit( SaveChanges: ref missingValue,
                        OriginalFormat: ref missingValue,
                        RouteDocument: ref missingValue );
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Renders the used range of the first worksheet through the clipboard. The image already
        /// on the clipboard is saved first and put back after the copy. Clipboard access needs an
        /// STA thread.
        /// </summary>
        private Image _ExcelThumbNail( string path )
        {
            Image ret = null;
            try
            {
                Image image = Clipboard.GetImage();

                Office.Excel._Application m_objExcel = new Office.Excel.Application();
                try
                {
                    object missingValue = Type.Missing;
                    // The third argument opens the workbook read-only; every other argument keeps
                    // Excel's default.
                    Office.Excel._Workbook doc = m_objExcel.Workbooks.Open(
                        path,missingValue,true,missingValue,missingValue,missingValue,missingValue,
                        missingValue,missingValue,missingValue,missingValue,missingValue,missingValue,
                        missingValue,missingValue );
                    try
                    {
                        if( doc.Worksheets.Count >0 )
                        {
                            // Excel worksheet indexes are 1-based.
                            Office.Excel._Worksheet sheet = doc.Worksheets[1];
                            Office.Excel.Range r = sheet.UsedRange;
                            r.CopyPicture(
                                Office.Excel.XlPictureAppearance.xlScreen,
                                Office.Excel.XlCopyPictureFormat.xlBitmap );

                            ret = Clipboard.GetImage();

                            Clipboard.SetImage(image);
                        }
                    }
                    finally
                    {
                        // Closes without saving, so opening the file leaves it unchanged.
                        doc.Close(false, missingValue, missingValue);
                    }
                } finally
                {
                    m_objExcel.Quit();
                }
            }
            catch { }

            return ret;
        }

        /// <summary>
        /// Asks the shell for the registered type description of the extension alone. For example,
        /// ".pdf" gives the name shown in Explorer's Type column. Returns "" when the call fails.
        /// </summary>
        public string TypeName
        {
            get
            {
                SHFILEINFO shFileInfo;
                if( IntPtr.Zero != SHGetFileInfo( FileExtension, FILE_ATTRIBUTE_NORMAL, out shFileInfo,(uint)Marshal.SizeOf( typeof( SHFILEINFO ) ), SHGFI_USEFILEATTRIBUTES | SHGFI_TYPENAME ) )
                {
                    return shFileInfo.szTypeName;
                }

                return "";
            }
        }

        /// <summary>
        /// The caller owns the returned object and must dispose it; it is null when the item does
        /// not resolve.
        /// </summary>
        internal ShellObject GetShellObject()
        {
            return _shellobject;
        }
        #endregion

        #region internal functions
        /// <summary>
        /// Resolves a new shell object for each call and disposes it. It returns null on any
        /// failure, including an unresolved item or an unknown property name.
        /// </summary>
        internal object _get_property(string name,object defval=null)
        {
            object ret = null;
            using (ShellObject shobj = _shellobject)
            {
                try
                {
                    ret = shobj.Properties.GetProperty(name).ValueAsObject;
                }
                catch { }
            }

            return ret;
        }
        /// <summary>
        /// Shallow copy: no shell lookup is made, and _props is shared by reference.
        /// </summary>
        private bool _clone( ShellInfo shi )
        {
            _parsingname = shi._parsingname;
            _isvalid = shi._isvalid;
            _isfile = shi._isfile;
            _isfold = shi._isfold;
            _name = shi._name;
            _path = shi._path;
            _parent = shi._parent;

            _props = shi._props;

            return true;

        }
        /// <summary>
        /// True only when the item resolves and the shell knows the property name.
        /// </summary>
        bool _exist_property( string name )
        {
            using( ShellObject shobj = _shellobject )
            {
                try
                {
                    return ( shobj.Properties.GetProperty( name ) != null );
                }
                catch { return false; }
            }
        }
        private bool _init( ShellObject o ) { return _init( o.ParsingName ); }
        /// <summary>
        /// Stores the name, then resolves it. The getter rewrites _parsingname to the canonical
        /// name and sets _isvalid, which is the return value. An unresolvable name clears every
        /// cached field, including the parsing name.
        /// </summary>
        private bool _init( string shellname = null )
        {
            ShellObject shobj = null;

            try
            {
                _parsingname = shellname;
                shobj = _shellobject;

                // Pokud existuje objekt shellu spočítáme, což můžeme
                if( shobj != null )
                {
                    try
                    {
                        // Virtual items whose parsing name is not a file-system path make
                        // GetFullPath throw, leaving Path null.
                        _path = System.IO.Path.GetFullPath( shobj.ParsingName );
                    }
                    catch
                    {
                        _path = null;
                    }

                    _name = shobj.Name;
                    _parent = null;

                    if( shobj.Parent != null )
                    {
                        _parent = shobj.Parent.ParsingName;
                    }

                    _isfile = ( shobj is ShellFile );
                    _isfold = ( shobj is ShellFolder );

                    _props = null;
                }
                else
                {
                    _parsingname = null;
                    _path = null;
                    _name = null;
                    _parent = null;
                    _isfile = false;
                    _isfold = false;

                    _props = null;
                }
            }
            catch { }
            finally
            {
                if( shobj != null )
                {
                    shobj.Dispose();
                }
            }

            return _isvalid;
        }
        /// <summary>
        /// Renders the first page (index 0) of the document at Path; any load or render error
        /// returns null.
        /// </summary>
        private Image _PdfThumbNail( string path )
        {
            Image ret = null;

            try
            {
                using( PDFDocument pdf = new PDFDocument() )
                {
                    pdf.SerialNumber = "YOUR-PDFVIEW4NET-SERIAL-NUMBER";
                    pdf.Load( Path );

                    if( pdf.Pages.Count > 0 )
                    {
                        ret = pdf.Pages[0].ConvertToImage( 100.0 );
                    }

                    pdf.Close();
                }
            }
            catch { }

            return ret;
        }
        /// <summary>
        /// Failures, such as an unresolved item, an unknown property or a read-only file, are
        /// ignored silently.
        /// </summary>
        private void _set_property(string name,object value)
        {
            using( ShellObject shobj = _shellobject )
            {
                try
                {

                    Microsoft.WindowsAPICodePack.Shell.PropertySystem.IShellProperty shprop = shobj.Properties.GetProperty( name );
                    shobj.Properties.GetPropertyWriter().WriteProperty(shprop, value);
                }
                catch { return; }
            }
        }
        #endregion
    #region imported 
        /// <summary>
        /// COM interop declaration; with PreserveSig, GetImage returns the HRESULT instead of
        /// throwing.
        /// </summary>
        [ComImportAttribute]
        [GuidAttribute("BCC18B79-BA16-442F-80C4-8A59C30C463B")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(
               [In, MarshalAs(UnmanagedType.Struct)] Size size,
               [In] SIIGBF flags,
               [Out] out IntPtr phbm);
        }
        #endregion

        public static bool operator !=( ShellInfo a, ShellInfo b ) { return !( a == b ); }
        /// <summary>
        /// The casts to object make these null checks use reference equality; without them this
        /// operator would call itself. Two nulls are equal; null and non-null are not.
        /// </summary>
        public static bool operator ==( ShellInfo a, ShellInfo b )
        {
            if( a == (object)null && b == (object)null ) return true;
            if( a == (object)null ) return false;
            if( b == (object)null ) return false;

            return a.Equals( b );
        }

        [DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern int SHCreateItemFromParsingName(
           string path,
           IntPtr pbc,
           [MarshalAs(UnmanagedType.LPStruct)] Guid riid,
           out IShellItemImageFactory factory);


        [DllImport("shell32.dll")]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out SHFILEINFO psfi, uint cbFileInfo, uint flags);


        #region Operators
        /// <summary>
        /// Both items must currently resolve, so two unresolvable items with the same name are
        /// unequal, and an unresolvable item is not equal even to itself. Each check re-queries the
        /// shell.
        /// </summary>
        public override bool Equals( object obj )
        {
            ShellInfo shi = obj as ShellInfo;

            if( shi == (ShellInfo)null )
                return false;

            if( ! shi.IsValid )
                return false;

            if( ! IsValid )
                return false;

            return ParsingName == shi.ParsingName;
        }
        public string GetDisplayName(DisplayNameType dt)
        {
            ShellObject shellobj = _shellobject;

            string ret = shellobj.GetDisplayName(dt);
            shellobj.Dispose();
            return ret;
        }

        /// <summary>
        /// Matches Equals, since equal items always share the same ParsingName.
        /// </summary>
        public override int GetHashCode()
        {
            return ParsingName == null ? 0 : ParsingName.GetHashCode();
        }
        /// <summary>
        /// Builds tab-separated lines with Czech labels: file name, folder, type, size and the
        /// created/modified dates. The size is in units of 1000 bytes with up to two decimals; for
        /// example, 2048 bytes gives "2.05" in a culture that uses a decimal point. FileInfo.Length
        /// throws when the file is missing, and the exception propagates.
        /// </summary>
        public string GetTextFullInfo()
        {
            string ret = "";
            FileInfo fi = new FileInfo(Path);


            ret += "Soubor:\t"+fi.Name+"\r\n";
            ret += "Místo:\t" + fi.Directory?.ToString() + "\r\n";
            ret += "Typ:\t" + TypeName + "\r\n";
            ret += "Velikost:\t" + string.Format("{0:0.##}", fi.Length/1000.0) + " kb\r\n";
            ret += "Ze dne:\t" + FileDateCreated.ToString("dd.MM.yyyy")+", změněna "+FileDateModified.ToString("dd.MM.yyyy")+"\r\n";

           return ret;
        }
        /// <summary>
        /// Same as GetTextFullInfo without the folder line.
        /// </summary>
        public string GetTextInfo()
        {
            string ret = "";
            FileInfo fi = new FileInfo(Path);


            ret += "Soubor:\t" + fi.Name + "\r\n";
            ret += "Typ:\t" + TypeName + "\r\n";
            ret += "Velikost:\t" + string.Format("{0:0.##}", fi.Length / 1000.0) + " kb\r\n";
            ret += "Ze dne:\t" + FileDateCreated.ToString("dd.MM.yyyy") + ", změněna " + FileDateModified.ToString("dd.MM.yyyy") + "\r\n";

            return ret;
        }

        /// <summary>
        /// Rebinds this instance to a new parsing name and returns whether it resolved. A null
        /// argument clears the cached state.
        /// </summary>
        public bool Init(string path=null)
        {
            return _init( path );
        }
        /// <summary>
        /// Returns the shell display name, or null when unresolved.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
