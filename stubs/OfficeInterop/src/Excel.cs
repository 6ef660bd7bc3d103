// Stand-in for Microsoft.Office.Interop.Excel (Office interop): only the members 002's Excel thumbnail calls. Excel is
// not installed here: creating an Application fails as COM does when the class is not registered.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public interface _Application
    {
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks
    {
        _Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad);
    }

    public interface _Workbook
    {
        Sheets Worksheets { get; }
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets
    {
        int Count { get; }
        _Worksheet this[object index] { get; }
    }

    public interface _Worksheet
    {
        Range UsedRange { get; }
    }

    public interface Range
    {
        object CopyPicture(XlPictureAppearance Appearance, XlCopyPictureFormat Format);
    }

    public enum XlPictureAppearance
    {
        xlPrinter = 2,
        xlScreen = 1
    }

    public enum XlCopyPictureFormat
    {
        xlBitmap = 2,
        xlPicture = -4147
    }

    public class Application : _Application
    {
        public Application()
        {
            throw new COMException("Microsoft Excel is not installed (class not registered).", unchecked((int)0x80040154));
        }

        public Workbooks Workbooks => null;
        public void Quit()
        {
        }
    }
}
