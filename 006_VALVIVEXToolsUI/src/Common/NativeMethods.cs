/*
 * Declares user32 calls and matching structures for getting and releasing a device context for a
 * whole window and for requesting mouse hover or leave notifications. It also declares the
 * rectangle layouts used in non-client size calculation.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;

namespace VALVIVEX.Tools.UI.Common
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Every DC obtained here must be returned with ReleaseDC on the same window. HandleRef
        /// keeps the owning object alive during the call, and SetLastError lets
        /// Marshal.GetLastWin32Error explain an IntPtr.Zero result.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowDC", SetLastError = true)]
        internal static extern IntPtr GetWindowDC(HandleRef hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        internal static extern int ReleaseDC(HandleRef hWnd, IntPtr hDC);

        [DllImport("user32.dll", EntryPoint = "TrackMouseEvent", SetLastError = true)]
        internal static extern bool TrackMouseEvent(ref TRACKMOUSEEVENT lpEventTrack);

        [StructLayout(LayoutKind.Sequential)]
        internal struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            /// <summary>
            /// Right and Bottom are exclusive edges, as in Win32, so the values map directly. For
            /// example, Rectangle(10, 20, 100, 50) gives left 10, top 20, right 110 and bottom 70,
            /// and ToRectangle turns that back into the same 100 × 50 rectangle.
            /// </summary>
            public RECT(Rectangle rc)
            {
                this.left = rc.Left;
                this.top = rc.Top;
                this.right = rc.Right;
                this.bottom = rc.Bottom;
            }

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct NCCALCSIZE_PARAMS
        {
            /// <summary>
            /// Three RECTs are stored inline and followed by a pointer, matching the native layout
            /// received with WM_NCCALCSIZE.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public RECT[] rgrc;
            public IntPtr lppos;
        }

        [Flags]
        internal enum TME : uint
        {
            TME_HOVER = 0x00000001,
            TME_LEAVE = 0x00000002,
            TME_NONCLIENT = 0x00000010,
            TME_QUERY = 0x40000000,
            /// <summary>
            /// TME_CANCEL needs the full 32-bit range, which is why the enum uses uint as its base
            /// type.
            /// </summary>
            TME_CANCEL = 0x80000000,
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct TRACKMOUSEEVENT
        {
            /// <summary>
            /// cbSize must be set to the marshalled size of this structure before TrackMouseEvent
            /// is called.
            /// </summary>
            public uint cbSize;
            public TME dwFlags;
            public IntPtr hWnd;
            public uint dwHoverTime;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GlobalMemoryStatusEx([In, Out] MEMORYSTATUSEX lpBuffer);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsWow64Process(IntPtr hProcess, [MarshalAs(UnmanagedType.Bool)] out bool wow64Process);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool LookupAccountName(string lpSystemName, string lpAccountName, byte[] Sid, ref int cbSid,
            StringBuilder ReferencedDomainName, ref int cchReferencedDomainName, out int peUse);

        /// <summary>
        /// HRESULT_FROM_WIN32: a Win32 error code as an HRESULT of the Win32 facility.
        /// </summary>
        internal static int GetHRForWin32Error(int error)
        {
            if ((error & 0x80000000) == 0x80000000)
                return error;
            return (error & 0x0000FFFF) | unchecked((int)0x80070000);
        }
    }
}
