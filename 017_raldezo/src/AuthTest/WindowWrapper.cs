/*
 * Wraps a raw window handle as an IWin32Window so that a native window can serve wherever Windows
 * Forms expects an owner window.
 */
using System;
using System.Windows.Forms;

namespace AuthTest
{
    public class WindowWrapper : System.Windows.Forms.IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        #region IWin32Window Members

        public IntPtr Handle
        {
            get { return _hwnd; }
        }

        private IntPtr _hwnd;

        #endregion
    }
}
