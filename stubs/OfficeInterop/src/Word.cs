// Stand-in for Microsoft.Office.Interop.Word (Office interop): only the members 002's Word thumbnail calls. Word is
// not installed here: creating an Application fails as COM does when the class is not registered.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        Documents Documents { get; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface _Document
    {
        IEnumerable Windows { get; }
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface Documents
    {
        _Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible);
    }

    public interface Window
    {
        IEnumerable Panes { get; }
    }

    public interface Pane
    {
        Pages Pages { get; }
    }

    public interface Pages
    {
        int Count { get; }
        Page this[int index] { get; }
    }

    public interface Page
    {
        object EnhMetaFileBits { get; }
    }

    public class Application : _Application
    {
        public Application()
        {
            throw new COMException("Microsoft Word is not installed (class not registered).", unchecked((int)0x80040154));
        }

        public Documents Documents => null;
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Document : _Document
    {
        public Document()
        {
            throw new COMException("Microsoft Word is not installed (class not registered).", unchecked((int)0x80040154));
        }

        public IEnumerable Windows => null;
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }
}
