/*
 * Wraps a raw window handle, given as Int32 or IntPtr, in IWin32Window so that it can be passed
 * where WinForms expects an owner window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.interaction
{
    [ComVisible(false)]
    class ParentWin32Window : IWin32Window
    {
        private IntPtr hwnd;
        
        public ParentWin32Window(Int32 dlgOwner)
        {            
            this.hwnd = new IntPtr(dlgOwner);

        }
        public ParentWin32Window(IntPtr dlgOwner)
        {
            this.hwnd = dlgOwner;
        }
        public IntPtr Handle
        {
            get { return hwnd; }
        }
    }
}
