/*
 * Wraps a raw window handle as an IWin32Window so that it can serve as a dialog owner, built from
 * either an int or a native-sized value.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.UI.Forms
{
  [ComVisible(false)]
  class ParentWin32Window : IWin32Window
  {
    nint hwnd;

    public ParentWin32Window(int dlgOwner) => hwnd = new IntPtr(dlgOwner);

    public ParentWin32Window(nint dlgOwner) => hwnd = dlgOwner;

    #region IWin32Window Members
    public nint Handle
    {
      get { return hwnd; }
    }
    #endregion IWin32Window Members

  }
}
