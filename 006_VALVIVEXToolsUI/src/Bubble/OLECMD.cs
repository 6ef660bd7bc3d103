/*
 * The OLE command status record that IOleCommandTarget.QueryStatus fills.
 */
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    [StructLayout(LayoutKind.Sequential)]
    struct OLECMD
    {
        public OLECMDID cmdID;
        public OLECMDF cmdf;
    }
}
