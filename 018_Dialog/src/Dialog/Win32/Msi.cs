/*
 * Declares P/Invoke entry points into msi.dll for databases, views, records, summary information
 * and product or component queries. It also declares three kernel32 time conversions and the enums
 * and helpers used with them. String outputs use a StringBuilder plus a ref length in characters:
 * it goes in as the capacity and comes back as the count written. check and checkSql turn a
 * nonzero MSI return into an Exception, checkPointer rejects a zero handle and free closes nonzero
 * handles. GetVersion and GetLanguage wrap MsiGetFileVersion.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;



namespace Dialog.Win32
{
    public class Msi
    {



        /// 
        ///    MSI API
        /// 

        [DllImport("msi", EntryPoint = "MsiOpenDatabase")]
        public static extern int MsiOpenDatabase(string dbpath, IntPtr persist, ref IntPtr msihandle);

        /// <summary>
        /// A view is opened with a query, run with MsiViewExecute, read with MsiViewFetch until it
        /// reports no more items, then closed with MsiViewClose and its handle released.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiDatabaseOpenView")]
        public static extern int MsiDatabaseOpenView(IntPtr handle, string query, ref IntPtr viewhandle);

        [DllImport("msi", EntryPoint = "MsiViewExecute")]
        public static extern int MsiViewExecute(IntPtr viewhandle, IntPtr recordhandle);

        /// <summary>
        /// Each fetched record is a new handle that must be released with MsiCloseHandle.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiViewFetch")]
        public static extern int MsiViewFetch(IntPtr viewhandle, ref IntPtr recordhandle);

        [DllImport("msi", EntryPoint = "MsiViewModify")]
        public static extern int MsiViewModify(IntPtr viewhandle, int eModifyMode, IntPtr recordhandle);

        /// <summary>
        /// Field numbers start at 1; field 0 is the record's format field.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiRecordGetString")]
        public static extern int MsiRecordGetString(IntPtr recordhandle, int recno, StringBuilder szbuff, ref int len);

        [DllImport("msi", EntryPoint = "MsiRecordGetInteger")]
        public static extern int MsiRecordGetInteger(IntPtr hRecord, int iField);

        [DllImport("msi", EntryPoint = "MsiRecordSetString")]
        public static extern int MsiRecordSetString(IntPtr recordhandle, int recno, string szValue);

        /// <summary>
        /// Stores the contents of the file at szFilePath into the record field.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiRecordSetStream")]
        public static extern int MsiRecordSetStream(IntPtr recordhandle, int recno, string szFilePath);

        [DllImport("msi", EntryPoint = "MsiRecordSetInteger")]
        public static extern int MsiRecordSetInteger(IntPtr recordhandle, int recno, int iValue);

        [DllImport("msi", EntryPoint = "MsiRecordClearData")]
        public static extern int MsiRecordClearData(IntPtr hRecord);

        /// <summary>
        /// Every database, view, record and summary handle must end up here; free wraps it.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiCloseHandle")]
        public static extern int MsiCloseHandle(IntPtr handle);

        [DllImport("msi", EntryPoint = "MsiViewClose")]
        public static extern int MsiViewClose(IntPtr viewhandle);

        /// <summary>
        /// Returns the handle directly and gives zero on failure, which checkPointer turns into an
        /// exception.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiCreateRecord")]
        public static extern IntPtr MsiCreateRecord(int cParams);

        /// <summary>
        /// Both buffers follow the capacity-in, length-out rule.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiGetFileVersion")]
        public static extern int MsiGetFileVersion(string szFilePath, StringBuilder lpVersionBuf, ref int pcchVersionBuf, StringBuilder lpLangBuf, ref int pcchLangBuf);

        /// <summary>
        /// Changes made through a writable database handle persist only after this commit.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiDatabaseCommit")]
        public static extern int MsiDatabaseCommit(IntPtr hDatabase);

        /// <summary>
        /// uiUpdateCount is the most properties that may be changed. Zero opens the summary
        /// information for reading only, and changes persist after MsiSummaryInfoPersist.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiGetSummaryInformation")]
        public static extern int MsiGetSummaryInformation(IntPtr hDatabase, string szDatabasePath, int uiUpdateCount, ref IntPtr phSummaryInfo);

        [DllImport("msi", EntryPoint = "MsiSummaryInfoPersist")]
        public static extern int MsiSummaryInfoPersist(IntPtr hSummaryInfo);

        /// <summary>
        /// uiDataType selects which of iValue, pftValue or szValue carries the value; the others
        /// are ignored.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiSummaryInfoSetProperty")]
        public static extern int MsiSummaryInfoSetProperty(IntPtr hSummaryInfo, int uiProperty, int uiDataType, int iValue, ref System.Runtime.InteropServices.ComTypes.FILETIME pftValue, string szValue);

        [DllImport("msi", EntryPoint = "MsiSummaryInfoGetProperty")]
        public static extern int MsiSummaryInfoGetProperty(IntPtr hSummaryInfo, int uiProperty, ref int puiDataType, ref int piValue, ref System.Runtime.InteropServices.ComTypes.FILETIME pftValue, StringBuilder szValueBuf, ref int pcchValueBuf);

        [DllImport("msi", EntryPoint = "MsiOpenProduct")]
        public static extern int MsiOpenProduct(string product, ref IntPtr hProduct);

        /// <summary>
        /// szProperty names the product property to read, such as "InstallSource" in AmicusClient;
        /// it returns an error code.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiGetProductInfo")]
        public static extern int MsiGetProductInfo(
            string szProduct, string szProperty, StringBuilder lpValueBuf, ref int pcchValueBuf);

        /// <summary>
        /// Returns an INSTALLSTATE value rather than an error code.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiQueryProductState")]
        public static extern int MsiQueryProductState(
                                        string szProduct
                                        );

        /// <summary>
        /// Returns an INSTALLSTATE and writes the component's key path into lpPathBuf; AmicusServer
        /// accepts only INSTALLSTATE_LOCAL.
        /// </summary>
        [DllImport("msi", EntryPoint = "MsiGetComponentPath")]
        public static extern int MsiGetComponentPath(
                                string szProduct,
                                string szComponent,
                                StringBuilder lpPathBuf,
                                ref int pcchBuf
                                );





        /// 
        ///    KERNEL32 API
        /// 

        [StructLayout(LayoutKind.Sequential)]
        public class SystemTime
        {
            /// <summary>
            /// Eight sequential ushort fields match the Win32 SYSTEMTIME layout.
            /// </summary>
            public ushort year;
            public ushort month;
            public ushort dayOfWeek;
            public ushort day;
            public ushort hour;
            public ushort minute;
            public ushort second;
            public ushort milliseconds;
        }

        /// <summary>
        /// These kernel32 calls return nonzero on success, the reverse of the MSI convention
        /// checked by check().
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "SystemTimeToFileTime")]
        public static extern int SystemTimeToFileTime(
         [In]SystemTime systemTime,
         [Out][In] ref System.Runtime.InteropServices.ComTypes.FILETIME fileTime);

        [DllImport("Kernel32.dll", EntryPoint = "FileTimeToSystemTime")]
        public static extern int FileTimeToSystemTime([In]System.Runtime.InteropServices.ComTypes.FILETIME fileTime, out SystemTime systemTime);

        /// <summary>
        /// Converts a UTC file time into local time.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "FileTimeToLocalFileTime")]
        public static extern int FileTimeToLocalFileTime(
         [In]ref System.Runtime.InteropServices.ComTypes.FILETIME fileTime,
         [Out][In] ref System.Runtime.InteropServices.ComTypes.FILETIME LocalFileTime);




        /// <summary>
        /// Summary information property IDs; 10 and 17 are not listed.
        /// </summary>
        public enum SummaryPropertyId : int
        {
            PID_CODEPAGE = 1,
            PID_TITLE = 2,
            PID_SUBJECT = 3,
            PID_AUTHOR = 4,
            PID_KEYWORDS = 5,
            PID_COMMENTS = 6,
            PID_TEMPLATE = 7,
            PID_LASTAUTHOR = 8,
            PID_REVNUMBER = 9,
            PID_LASTPRINTED = 11,
            PID_CREATE_DTM = 12,
            PID_LASTSAVE_DTM = 13,
            PID_PAGECOUNT = 14,
            PID_WORDCOUNT = 15,
            PID_CHARCOUNT = 16,
            PID_APPNAME = 18,
            PID_SECURITY = 19
        }



        /// <summary>
        /// The values are not in numeric order. error.ToString() in check gives the name for a
        /// listed code and plain digits otherwise: 1605 gives ERROR_UNKNOWN_PRODUCT, 259 gives
        /// "259".
        /// </summary>
        public enum Error : int
        {
            ERROR_UNKNOWN = -1,
            ERROR_INSTALL_USEREXIT = 1602,
            ERROR_INSTALL_FAILURE = 1603,
            ERROR_INSTALL_SUSPEND = 1604,
            ERROR_UNKNOWN_PRODUCT = 1605,
            ERROR_UNKNOWN_FEATURE = 1606,
            ERROR_UNKNOWN_COMPONENT = 1607,
            ERROR_UNKNOWN_PROPERTY = 1608,
            ERROR_INVALID_HANDLE_STATE = 1609,
            ERROR_BAD_CONFIGURATION = 1610,
            ERROR_INDEX_ABSENT = 1611,
            ERROR_INSTALL_SOURCE_ABSENT = 1612,
            ERROR_PRODUCT_UNINSTALLED = 1614,
            ERROR_BAD_QUERY_SYNTAX = 1615,
            ERROR_INVALID_FIELD = 1616,
            ERROR_INSTALL_SERVICE_FAILURE = 1601,
            ERROR_INSTALL_PACKAGE_VERSION = 1613,
            ERROR_INSTALL_ALREADY_RUNNING = 1618,
            ERROR_INSTALL_PACKAGE_OPEN_FAILED = 1619,
            ERROR_INSTALL_PACKAGE_INVALID = 1620,
            ERROR_INSTALL_UI_FAILURE = 1621,
            ERROR_INSTALL_LOG_FAILURE = 1622,
            ERROR_INSTALL_LANGUAGE_UNSUPPORTED = 1623,
            ERROR_INSTALL_PACKAGE_REJECTED = 1625,
            ERROR_FUNCTION_NOT_CALLED = 1626,
            ERROR_FUNCTION_FAILED = 1627,
            ERROR_INVALID_TABLE = 1628,
            ERROR_DATATYPE_MISMATCH = 1629,
            ERROR_UNSUPPORTED_TYPE = 1630,
            ERROR_CREATE_FAILED = 1631,
            ERROR_INSTALL_TEMP_UNWRITABLE = 1632,
            ERROR_INSTALL_PLATFORM_UNSUPPORTED = 1633,
            ERROR_INSTALL_NOTUSED = 1634,
            ERROR_INSTALL_TRANSFORM_FAILURE = 1624,
            ERROR_PATCH_PACKAGE_OPEN_FAILED = 1635,
            ERROR_PATCH_PACKAGE_INVALID = 1636,
            ERROR_PATCH_PACKAGE_UNSUPPORTED = 1637,
            ERROR_PRODUCT_VERSION = 1638,
            ERROR_INVALID_COMMAND_LINE = 1639,
            ERROR_INSTALL_REMOTE_DISALLOWED = 1640,
            ERROR_SUCCESS_REBOOT_INITIATED = 1641,
            ERROR_PATCH_TARGET_NOT_FOUND = 1642,
            ERROR_PATCH_PACKAGE_REJECTED = 1643,
            ERROR_INSTALL_TRANSFORM_REJECTED = 1644,
            ERROR_INSTALL_REMOTE_PROHIBITED = 1645

        }



        /// <summary>
        /// ADVERTISED and REMOVED share the value 1, so compare states by value rather than by
        /// name.
        /// </summary>
        public enum INSTALLSTATE : int
        {
            INSTALLSTATE_NOTUSED = -7,  // component disabled
            INSTALLSTATE_BADCONFIG = -6,  // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,  // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4,  // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,  // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,  // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,  // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,  // broken
            INSTALLSTATE_ADVERTISED = 1,  // advertised feature
            INSTALLSTATE_REMOVED = 1,  // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,  // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,  // installed on local drive
            INSTALLSTATE_SOURCE = 4,  // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,  // use default, local or source


        }



        /// <summary>
        /// Returns silently on 0. Any other code throws a plain Exception naming the function, the
        /// code and its Error name. For example, check(1605, "MsiOpenProduct") reports "Code: 1605
        /// Description: ERROR_UNKNOWN_PRODUCT".
        /// </summary>
        public static void check(int returnCode, string function)
        {


            if (returnCode != 0) // ERROR_SUCCESS
            {

                Error error = Error.ERROR_UNKNOWN;
                try
                {
                    error = (Error)returnCode;
                }   //tohle asi nebude fungovat!!!!
                catch (Exception)
                {
                }


                throw new Exception(
                        string.Format(@"Volani msi funkce {0} selhalo. Code: {1} Description: {2}",
                                function, returnCode, error.ToString())
                    );



            }
        }

        /// <summary>
        /// Same as check, but the message carries the SQL text instead of a function name, for view
        /// and query failures.
        /// </summary>
        public static void checkSql(int returnCode, string sql)
        {


            if (returnCode != 0) // ERROR_SUCCESS
            {

                Error error = Error.ERROR_UNKNOWN;
                try
                {
                    error = (Error)returnCode;
                }   //tohle asi nebude fungovat!!!!
                catch (Exception)
                {
                }


                throw new Exception(
                        string.Format("Volani msi funkce selhalo. Code: {0} Description: {1} SQL:{2}",
                                returnCode, error.ToString(), sql)
                    );



            }
        }


        /// <summary>
        /// Used after calls that return a handle directly, such as MsiCreateRecord.
        /// </summary>
        public static void checkPointer(IntPtr handle)
        {

            if (IntPtr.Zero == handle)
            {
                throw new Exception("MSIHANDLE je null");
            }
        }


        /// <summary>
        /// Zero handles are skipped, and the close result is discarded.
        /// </summary>
        public static void free(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
            {
                MsiCloseHandle(handle);
            }
        }


        /// <summary>
        /// Returns null when the file has no readable version (code 1006).
        /// </summary>
        public static string GetVersion(FileInfo file)
        {
            return getVersionLanguage(file)[0];


        }

        /// <summary>
        /// Returns null under the same conditions as GetVersion.
        /// </summary>
        public static string GetLanguage(FileInfo file)
        {
            return getVersionLanguage(file)[1];

        }

        /// <summary>
        /// Returns a two-element array, version first and language second. On success both are
        /// filled. On 1006 (ERROR_FILE_INVALID) both stay null. Any other code, including a
        /// buffer-too-small reply, throws through check.
        /// </summary>
        protected static string[] getVersionLanguage(FileInfo file)
        {

            string[] ret = new string[2];

            // 4096-character buffers; the sizes are passed by ref and come back as the lengths
            // written.
            int bufsize = 4096;
            StringBuilder dllversion = new StringBuilder(bufsize);
            int bufsize2 = 4096;
            StringBuilder language = new StringBuilder(bufsize2);

            int iRetVal;

            iRetVal = Msi.MsiGetFileVersion(file.FullName, dllversion, ref bufsize, language, ref bufsize2);

            switch (iRetVal)
            {
                case 0: // ERROR_SUCCESS
                    ret[0] = dllversion.ToString();
                    ret[1] = language.ToString();
                    break;
                case 1006: // ERROR_FILE_INVALID
                    break;
                default:
                    Msi.check(iRetVal, "MsiGetFileVersion");
                    break;
            }

            return ret;
        }

    }


}
