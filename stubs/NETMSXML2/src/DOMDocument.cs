// Stands in for the MSXML 6 COM interop assembly (namespace NETMSXML2, tlbimp of msxml6.dll), which is
// outside code and in no part. It is declared once, here; 013, 021, 023 and 017 reach it through 013. Only the members the parts call, as a dispatch interface (calls go by DispId,
// so no vtable layout is declared). parseError is late bound: its type, IXMLDOMParseError, is declared in 017.
using System.Runtime.InteropServices;

namespace NETMSXML2
{
    [ComImport]
    [Guid("2933BF81-7B36-11D2-B20E-00C04F983E60")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DOMDocument
    {
        /// <summary> XML dokumentu (IXMLDOMNode.xml) </summary>
        [DispId(27)]
        string xml { [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary> Načte dokument z adresy, pole bajtů nebo IStream </summary>
        [DispId(58)]
        bool load([MarshalAs(UnmanagedType.Struct)] object xmlSource);

        [DispId(59)]
        dynamic parseError { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

        [DispId(63)]
        bool loadXML([MarshalAs(UnmanagedType.BStr)] string bstrXML);

        /// <summary> Uloží dokument do souboru, IStream nebo jiného dokumentu </summary>
        [DispId(64)]
        void save([MarshalAs(UnmanagedType.Struct)] object destination);
    }
}
