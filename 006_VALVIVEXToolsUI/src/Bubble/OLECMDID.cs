/*
 * The standard OLE command ids that the bubble's HTML view sends through IOleCommandTarget.Exec.
 */
namespace VALVIVEX.Tools.UI.Bubble
{
    enum OLECMDID
    {
        OLECMDID_COPY = 12,
        OLECMDID_SELECTALL = 17,
        OLECMDID_OPTICAL_ZOOM = 63,
    }
}
