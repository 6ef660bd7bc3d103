/*
 * Wraps a raw window handle as an IWin32Window so it can be used as a dialog owner; the handle is
 * stored unchecked.
 */
#region Using Directives

using System;
using System.Windows.Forms;

#endregion

namespace VALVIVEX.Tools.UI.CriticalError
{
#pragma warning disable 1591

	public class WindowWrapper : IWin32Window
	{
		IntPtr _hwnd;
		public WindowWrapper(IntPtr handle)
		{
			_hwnd = handle;
		}

		public IntPtr Handle
		{
			get { return _hwnd; }
		}
	}

#pragma warning restore 1591
}
