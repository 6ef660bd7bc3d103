/*
 * Declares the standard OLE command-target interface and two of its enums, so managed code can
 * query and run commands on a COM object by casting it to this interface. ComImport with the fixed
 * IID lets the runtime obtain the interface through QueryInterface. Because the interface is
 * IUnknown-based, its method order is the vtable order and must stay QueryStatus, then Exec.
 * PreserveSig returns each HRESULT as an int instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace VALVIVEX.Tools.UI.Bubble
{
    // SDK: ocidl.h
    // SDK: exdisp.odl => OLECMD
    // SDK: exdisp.odl => OLECMDID
    // SDK: docobj.h => OLECMDEXECOPT
    // SDK: docobj.h => OLECMDF

    /// <summary>
    /// IOleCommandTarget
    /// </summary>
    [ComImport]
    [Guid("B722BCCB-4E68-101B-A2BC-00AA00404770")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(true)]
    interface IOleCommandTarget
    {
        /// <summary>Query Status</summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int QueryStatus(
            [In] IntPtr pguidCmdGroup,
            [In] uint cCmds,
            [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] OLECMD[] prgCmds,
            [In, Out] IntPtr pCmdText);


        /// <summary>Exec</summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int Exec(
            [In] IntPtr pguidCmdGroup,
            [In] OLECMDID nCmdID,
            [In] OLECMDEXECOPT nCmdexecopt,
            [In] ref Object pvaIn,
            [In, Out] ref Object pvaOut);
    }

    /// <summary>
    /// Takes the values 0 to 3 in declaration order, matching the native enum; inserting a member
    /// would shift every value passed to Exec.
    /// </summary>
    enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT,
        OLECMDEXECOPT_PROMPTUSER,
        OLECMDEXECOPT_DONTPROMPTUSER,
        OLECMDEXECOPT_SHOWHELP
    }

    /// <summary>
    /// Bit flags that QueryStatus writes into each OLECMD entry. They combine, so SUPPORTED |
    /// ENABLED = 3 means the command exists and can be used.
    /// </summary>
    enum OLECMDF : uint
    {
        SUPPORTED = 1, // The command is supported by the object.
        ENABLED = 2, // If this flag is not set (the SUPPORTED flag is still set), the command appears disabled so that the button or menu item is unavailable to the user and cannot be chosen.
        LATCHED = 4, // The command is a toggle command and its down state has been latched.
        NINCHED = 8, // The command toggles between two mutually exclusive states (like a radio button).
    }
}
