using System;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    /// <summary>
    /// COM Interface
    /// IHTMLScreen2 Members
    /// </summary>
    [Guid("3050F84A-98B5-11CF-BB82-00AA00BDCE0B")]
    interface IHTMLScreen2
    {
        /// <summary>Horrizontal resolution of the logical or normal font.</summary>
        [DispId(1009)]
        int logicalXDPI { get; }

        /// <summary>Vertical resolution of the logical or normal font.</summary>
        [DispId(1010)]
        int logicalYDPI { get; }


        /// <summary>	Horrizontal resolution of the device font.</summary>
        [DispId(1011)]
        int deviceXDPI { get; }

        /// <summary>	Vertical resolution of the device font.</summary>
        [DispId(1012)]
        int deviceYDPI { get; }
    }


    /// <summary>
    /// IHTMLWindow2 interface (partial implementation)
    /// </summary>
    [Guid("332C4427-26CB-11D0-B483-00C04FD90119")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface IHTMLWindow2
    {
        /// <summary>	Returns the screen object for window</summary>
        [DispId(1156)]
        object screen { get; }
    }
}
