/*
 * Win32 hit-test codes answered to WM_NCHITTEST. The HT names and the short names stand for the
 * same values.
 */
namespace VALVIVEX.Tools.UI.Common
{
    public enum FormHitTest
    {
        HTERROR = -2,
        HTTRANSPARENT = -1,
        HTNOWHERE = 0,
        HTCLIENT = 1,
        HTCAPTION = 2,
        HTSYSMENU = 3,
        HTGROWBOX = 4,
        HTMENU = 5,
        HTHSCROLL = 6,
        HTVSCROLL = 7,
        HTMINBUTTON = 8,
        HTMAXBUTTON = 9,
        HTLEFT = 10,
        HTRIGHT = 11,
        HTTOP = 12,
        HTTOPLEFT = 13,
        HTTOPRIGHT = 14,
        HTBOTTOM = 15,
        HTBOTTOMLEFT = 16,
        HTBOTTOMRIGHT = 17,
        HTBORDER = 18,
        HTOBJECT = 19,
        HTCLOSE = 20,
        HTHELP = 21,

        Error = HTERROR,
        Transparent = HTTRANSPARENT,
        Nowhere = HTNOWHERE,
        Client = HTCLIENT,
        Caption = HTCAPTION,
        SysMenu = HTSYSMENU,
        GrowBox = HTGROWBOX,
        Menu = HTMENU,
        HScroll = HTHSCROLL,
        VScroll = HTVSCROLL,
        MinButton = HTMINBUTTON,
        MaxButton = HTMAXBUTTON,
        Left = HTLEFT,
        Right = HTRIGHT,
        Top = HTTOP,
        TopLeft = HTTOPLEFT,
        TopRight = HTTOPRIGHT,
        Bottom = HTBOTTOM,
        BottomLeft = HTBOTTOMLEFT,
        BottomRight = HTBOTTOMRIGHT,
        Border = HTBORDER,
        Object = HTOBJECT,
        CloseButton = HTCLOSE,
        Help = HTHELP,
    }
}
