/*
 * Wraps the raw window handle of a native owner as an IWin32Window for the wait form.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Forms
{
    [ComVisible(false)]
    internal class ParentWin32Window : IWin32Window
    {
        private readonly IntPtr _hwnd;

        public ParentWin32Window(int dlgOwner)
        {
            _hwnd = new IntPtr(dlgOwner);
        }

        public IntPtr Handle => _hwnd;
    }
}
