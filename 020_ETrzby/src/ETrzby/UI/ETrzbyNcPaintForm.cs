/*
 * Replaces a form's standard window frame with one it computes and paints itself. WM_NCCALCSIZE
 * shrinks the window rectangle to the client rectangle from GetClientRectangle. WM_NCHITTEST maps
 * screen points to frame regions through NcHitTest. WM_NCPAINT and WM_NCACTIVATE paint the frame
 * through PaintNcArea and the overridable OnNcPaint, using the active flag that WM_NCACTIVATE
 * stores. Non-client mouse messages become NcMouse events, and a handler that sets Handled stops
 * the default processing. The sizing overrides use the same GetClientRectangle, so frame metrics,
 * hit testing and painting agree on one geometry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI
{
    internal class ETrzbyNcPaintForm : ETrzbyFormBase
    {
        /// <summary>
        /// Win32 message identifiers; WndProc switches on the non-client, activation and
        /// position-change messages among them.
        /// </summary>
        private const int WM_NCCREATE = 0x0081;
        private const int WM_NCDESTROY = 0x0082;
        private const int WM_NCCALCSIZE = 0x0083;
        private const int WM_NCHITTEST = 0x0084;
        private const int WM_NCPAINT = 0x0085;
        private const int WM_NCACTIVATE = 0x0086;
        private const int WM_GETDLGCODE = 0x0087;
        private const int WM_SYNCPAINT = 0x0088;
        private const int WM_NCMOUSEMOVE = 0x00A0;
        private const int WM_NCLBUTTONDOWN = 0x00A1;
        private const int WM_NCLBUTTONUP = 0x00A2;
        private const int WM_NCLBUTTONDBLCLK = 0x00A3;
        private const int WM_NCRBUTTONDOWN = 0x00A4;
        private const int WM_NCRBUTTONUP = 0x00A5;
        private const int WM_NCRBUTTONDBLCLK = 0x00A6;
        private const int WM_NCMBUTTONDOWN = 0x00A7;
        private const int WM_NCMBUTTONUP = 0x00A8;
        private const int WM_NCMBUTTONDBLCLK = 0x00A9;
        private const int WM_NCXBUTTONDOWN = 0x00AB;
        private const int WM_NCXBUTTONUP = 0x00AC;
        private const int WM_NCXBUTTONDBLCLK = 0x00AD;
        private const int WM_NCMOUSEHOVER = 0x02A0;
        private const int WM_NCMOUSELEAVE = 0x02A2;
        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_WINDOWPOSCHANGED = 0x0047;

        /// <summary>
        /// Win32 window style bits; WS_THICKFRAME and WS_SIZEBOX carry the same value.
        /// </summary>
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_THICKFRAME = 0x40000;
        private const int WS_SIZEBOX = 0x40000;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_BORDER = 0x800000;

        /// <summary>
        /// Whether the frame is drawn as active. It is set from wParam of each WM_NCACTIVATE before
        /// the repaint, and read by OnNcPaint and IsNcActive.
        /// </summary>
        private bool _isNcActive;

        /// <summary>
        /// Bounds the window had in the Normal state just before it was maximized or minimized, or
        /// null while none are pending. WndProc re-applies and clears it when the window returns to
        /// Normal.
        /// </summary>
        private Rectangle? restoreBounds;

        /// <summary>
        /// Sets the base border style directly, because the hiding FormBorderStyle property below
        /// throws on any assignment.
        /// </summary>
        public ETrzbyNcPaintForm()
        {
            // uprava stylu okna, jinak nech mu to vsechno dodela WinForms Designer
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        }

        //
        // properties
        //

        protected bool IsNcActive => _isNcActive;

        //
        // hides BorderStyle property because this form uses its own non-client border rendering
        // we need to expose this to be compatible with Forms deserialization process (see InitializeComponent method in designer)
        // period at the end of the error description is required
        // from http://msdn.microsoft.com/en-us/library/system.componentmodel.editorbrowsableattribute.editorbrowsablestate.aspx
        //
        [
            Browsable(false),
            EditorBrowsable(EditorBrowsableState.Never),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Obsolete("This property has no reason for this form", true),
            System.Runtime.InteropServices.DispId(-504)
        ]
        public new System.Windows.Forms.FormBorderStyle FormBorderStyle
        {
            // Reads pass through, so deserialization and the designer can still query the current
            // style.
            get { return base.FormBorderStyle; }
            // Any assignment through this type fails at run time, on top of the compile-time error
            // from Obsolete with error set to true.
            set { throw new InvalidOperationException("Setting of FormBorderStyle property has no reason for this form"); }
        }

        //
        // events
        //

        public event EventHandler<NcMouseEventArgs> NcMouseDown;

        /// <summary>
        /// Raised from WndProc for every non-client button press. A handler that sets Handled keeps
        /// the press from reaching the default window procedure.
        /// </summary>
        protected virtual void OnNcMouseDown(NcMouseEventArgs e)
        {
            if (NcMouseDown != null)
                NcMouseDown.Invoke(this, e);
        }

        public event EventHandler<NcMouseEventArgs> NcMouseUp;

        /// <summary>
        /// Raised for every non-client button release; Handled works as for NcMouseDown.
        /// </summary>
        protected virtual void OnNcMouseUp(NcMouseEventArgs e)
        {
            if (NcMouseUp != null)
                NcMouseUp.Invoke(this, e);
        }

        public event EventHandler<NcMouseEventArgs> NcMouseMove;

        /// <summary>
        /// Raised on each non-client mouse move, after leave tracking has been requested.
        /// </summary>
        protected virtual void OnNcMouseMove(NcMouseEventArgs e)
        {
            if (NcMouseMove != null)
                NcMouseMove.Invoke(this, e);
        }

        public event HandledEventHandler NcMouseLeave;

        /// <summary>
        /// Raised only after TrackNcMouseLeaveEvent has asked the system for a leave notification.
        /// </summary>
        protected virtual void OnNcMouseLeave(HandledEventArgs e)
        {
            if (NcMouseLeave != null)
                NcMouseLeave.Invoke(this, e);
        }

        //
        // methods
        //

        protected override void SetClientSizeCore(int x, int y)
        {
            // sets client size on the non-client area
            Size = SizeFromClientSize(new Size(x, y));
            // Bounds now holds the outer size just applied, and UpdateBounds records the requested
            // x and y as the client size beside it, so ClientSize reports exactly what was asked
            // for.
            Rectangle r = Bounds;
            UpdateBounds(r.X, r.Y, r.Width, r.Height, x, y);
        }

        protected override Size SizeFromClientSize(Size clientSize)
        {
            // computes the whole form size from the client bounds on the non-client area
            Size frameSize = GetClientRectangle(Rectangle.Empty).Size;
            // GetClientRectangle of an empty rectangle yields negative sizes equal to the frame
            // thickness, so subtracting them enlarges the size. With FrameBorderSize 4x4 and
            // CaptionHeight 20, the frame size is (-8, -26) and a 100x50 client becomes a 108x76
            // form.
            clientSize.Width -= frameSize.Width;
            clientSize.Height -= frameSize.Height;
            return clientSize;
        }

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // The system asks for the client area here. Replacing the proposed rectangle with
                // GetClientRectangle's result makes the frame exactly as thick as this class
                // paints and hit-tests it.
                case WM_NCCALCSIZE: // The Single Most Important function to Override!
                    {
                        // When wParam is zero, lParam points to a single RECT holding the window
                        // rectangle, which is overwritten in place with the client rectangle.
                        if (m.WParam == IntPtr.Zero)
                        {
                            // wParam == FALSE
                            var rcClient =
                                (NativeMethods.RECT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.RECT));
                            Marshal.StructureToPtr(new NativeMethods.RECT(GetClientRectangle(rcClient.ToRectangle())), m.LParam, false);
                        }
                        else
                        {
                            // wParam == TRUE
                            var nccsp =
                                (NativeMethods.NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.NCCALCSIZE_PARAMS));
                            // When wParam is nonzero, lParam points to NCCALCSIZE_PARAMS. Only its
                            // first rectangle, the proposed new window rectangle, is turned into
                            // the client rectangle before the structure is written back.
                            var rcClient = GetClientRectangle(nccsp.rgrc[0].ToRectangle());
                            nccsp.rgrc[0] = new NativeMethods.RECT(rcClient);
                            Marshal.StructureToPtr(nccsp, m.LParam, false);
                        }
                        // Returning without calling base keeps the default frame calculation from
                        // replacing this result.
                        m.Result = IntPtr.Zero;
                        return;
                    }

                case WM_NCPAINT:
                    {
                        // An empty clip makes PaintNcArea paint the whole window, and base is
                        // skipped so the system frame is not drawn over it.
                        PaintNcArea(Rectangle.Empty);
                        m.Result = IntPtr.Zero;
                        return;
                    }
                case WM_NCACTIVATE:
                    {
                        // wParam is nonzero when the caption should look active. The flag is
                        // stored before repainting so OnNcPaint picks the matching color.
                        _isNcActive = m.WParam != IntPtr.Zero;
                        PaintNcArea(Rectangle.Empty);
                        // Returning 1 lets the activation change go ahead, while the default frame
                        // drawing is skipped.
                        m.Result = new IntPtr(1);
                        return;
                    }
                case WM_NCHITTEST:
                    {
                        // lParam packs the screen x in its low 16 bits and y in its high 16 bits,
                        // which the Point(int) constructor splits. NcHitTest compares the point
                        // against Bounds, which for a top-level form are screen coordinates.
                        Point pt = new Point(m.LParam.ToInt32());
                        var hitRes = NcHitTest(pt);
                        m.Result = new IntPtr((int)hitRes);
                        return;
                    }

                case WM_NCMOUSEMOVE:
                    {
                        // Tracking is requested on every move, so a WM_NCMOUSELEAVE follows once
                        // the pointer leaves the frame. wParam carries the hit-test code of the
                        // point.
                        TrackNcMouseLeaveEvent();
                        var e = new NcMouseEventArgs((FormHitTest)m.WParam.ToInt32(), Control.MouseButtons, 0,
                          new Point(m.LParam.ToInt32()).X, new Point(m.LParam.ToInt32()).Y, 0);
                        OnNcMouseMove(e);
                        // A handled move is not passed on; otherwise the break falls through to
                        // base.WndProc at the end.
                        if (e.Handled)
                        {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        break;
                    }
                // Arrives only after TrackNcMouseLeaveEvent has requested it.
                case WM_NCMOUSELEAVE:
                    {
                        var e = new HandledEventArgs();
                        OnNcMouseLeave(e);
                        if (e.Handled)
                        {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        break;
                    }

                case WM_NCLBUTTONDOWN:
                case WM_NCRBUTTONDOWN:
                case WM_NCMBUTTONDOWN:
                case WM_NCXBUTTONDOWN:
                    {
                        MouseButtons mb = System.Windows.Forms.MouseButtons.None;
                        // For X buttons, the high word of wParam names the button: 2 means
                        // XButton2 and anything else XButton1. For the other buttons, the message
                        // itself identifies it.
                        if (m.Msg == WM_NCLBUTTONDOWN) mb = MouseButtons.Left;
                        else if (m.Msg == WM_NCMBUTTONDOWN) mb = MouseButtons.Middle;
                        else if (m.Msg == WM_NCRBUTTONDOWN) mb = MouseButtons.Right;
                        else if (m.Msg == WM_NCXBUTTONDOWN) mb = ((m.WParam.ToInt32() >> 16) & 0xFFFF) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
                        // For X-button messages, the hit-test code sits in the low word of wParam
                        // and is masked out; for the rest, wParam is the hit-test code itself. The
                        // click count is always 1, since double-click messages are not handled in
                        // this switch.
                        var e = new NcMouseEventArgs((FormHitTest)(m.Msg == WM_NCXBUTTONDOWN ? m.WParam.ToInt32() & 0xFFFF : m.WParam.ToInt32()), mb, 1,
                          new Point(m.LParam.ToInt32()).X, new Point(m.LParam.ToInt32()).Y, 0);
                        OnNcMouseDown(e);
                        if (e.Handled)
                        {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        break;
                    }
                case WM_NCLBUTTONUP:
                case WM_NCRBUTTONUP:
                case WM_NCMBUTTONUP:
                case WM_NCXBUTTONUP:
                    {
                        MouseButtons mb = System.Windows.Forms.MouseButtons.None;
                        if (m.Msg == WM_NCLBUTTONUP) mb = MouseButtons.Left;
                        else if (m.Msg == WM_NCMBUTTONUP) mb = MouseButtons.Middle;
                        else if (m.Msg == WM_NCRBUTTONUP) mb = MouseButtons.Right;
                        else if (m.Msg == WM_NCXBUTTONUP) mb = ((m.WParam.ToInt32() >> 16) & 0xFFFF) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
                        // Decoded the same way as the press messages above, then raised as
                        // NcMouseUp.
                        var e = new NcMouseEventArgs((FormHitTest)(m.Msg == WM_NCXBUTTONUP ? m.WParam.ToInt32() & 0xFFFF : m.WParam.ToInt32()), mb, 1,
                          new Point(m.LParam.ToInt32()).X, new Point(m.LParam.ToInt32()).Y, 0);
                        OnNcMouseUp(e);
                        if (e.Handled)
                        {
                            m.Result = IntPtr.Zero;
                            return;
                        }
                        break;
                    }

                case WM_WINDOWPOSCHANGED:
                    {
                        // State and bounds are captured before base processes the change, because
                        // base updates WindowState and Bounds to the new values.
                        var oldWindowState = WindowState;
                        var oldWindowRectangle = Bounds;
                        base.WndProc(ref m);
                        // Leaving Normal saves the last normal bounds. Returning to Normal with
                        // saved bounds re-applies them and clears the field, so a form maximized
                        // from 300x200 at (10,10) comes back to exactly that rectangle.
                        if (oldWindowState == FormWindowState.Normal && WindowState != FormWindowState.Normal)
                        {
                            restoreBounds = oldWindowRectangle;
                        }
                        else if (WindowState == FormWindowState.Normal && restoreBounds != null)
                        {
                            Bounds = restoreBounds.Value;
                            restoreBounds = null;
                        }
                        // Returns here because base was already called above.
                        return;
                    }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Requests a one-time non-client leave notification, but only while the cursor is inside
        /// the window bounds and outside the rectangle from GetClientRectangle, that is, over the
        /// custom frame. A failing TrackMouseEvent call is turned into an exception from the last
        /// Win32 error.
        /// </summary>
        private void TrackNcMouseLeaveEvent()
        {
            Point p = Cursor.Position;
            // maybe there is a better way to do this
            Rectangle r = Bounds;
            if (r.Contains(p))
            {
                if (!GetClientRectangle(r).Contains(p))
                {
                    var trackMouseParams = new NativeMethods.TRACKMOUSEEVENT();
                    trackMouseParams.cbSize = (uint) Marshal.SizeOf(trackMouseParams);
                    // TME_NONCLIENT makes the notification arrive as WM_NCMOUSELEAVE, which
                    // WndProc turns into NcMouseLeave.
                    trackMouseParams.dwFlags = NativeMethods.TME.TME_LEAVE | NativeMethods.TME.TME_NONCLIENT;
                    trackMouseParams.hWnd = this.Handle;
                    if (!NativeMethods.TrackMouseEvent(ref trackMouseParams))
                        Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
            }
        }

        /// <summary>
        /// Derives a client rectangle from a window rectangle in the same coordinate space. It
        /// insets every side by the frame border size, moves the top edge down by the caption
        /// height, then extends it back up by 2 pixels. For bounds (0,0,200,100), FrameBorderSize
        /// 4x4 and CaptionHeight 20, the result is (4,22,192,74). WM_NCCALCSIZE, painting, leave
        /// tracking and SizeFromClientSize all rely on this one inset.
        /// </summary>
        protected virtual Rectangle GetClientRectangle(Rectangle bounds)
        {
            Size fbs = SystemInformation.FrameBorderSize;
            var cpH = SystemInformation.CaptionHeight;

            bounds.Inflate(-1 * fbs.Width, -1 * fbs.Height);
            bounds.Y += cpH;
            bounds.Height -= cpH;

            // Dynamics AX on Terminal Server drops the last two rows from the form
            // with a missing top border
            // this is a kind of workaround

            bounds.Y -= 2;
            bounds.Height += 2;

            return bounds;
        }

        /// <summary>
        /// Classifies a screen point against Bounds, testing corners first, then the four edges,
        /// then the caption band, so a point in a corner square is never reported as a plain edge.
        /// A corner is where a horizontal and a vertical border strip overlap. Points beyond the
        /// bounds on one side fall into that side's strip, because only one limit is compared.
        /// </summary>
        internal virtual FormHitTest NcHitTest(Point point)
        {
            Size borders = SystemInformation.FrameBorderSize;
            int captionHeight = SystemInformation.CaptionHeight;
            Rectangle bounds = this.Bounds;

            if (point.X < bounds.X + borders.Width && point.Y >= bounds.Bottom - borders.Height)
                return FormHitTest.BottomLeft;
            if (point.X >= bounds.Right - borders.Width && point.Y >= bounds.Bottom - borders.Height)
                return FormHitTest.BottomRight;

            if (point.X < bounds.X + borders.Width && point.Y < bounds.Y + borders.Height)
                return FormHitTest.TopLeft;
            if (point.X >= bounds.Right - borders.Width && point.Y < bounds.Y + borders.Height)
                return FormHitTest.TopRight;

            if (point.X < bounds.X + borders.Width)
                return FormHitTest.Left;
            if (point.X >= bounds.Right - borders.Width)
                return FormHitTest.Right;
            if (point.Y < bounds.Y + borders.Height)
                return FormHitTest.Top;
            if (point.Y >= bounds.Bottom - borders.Height)
                return FormHitTest.Bottom;

            // The caption band is measured from the outer top edge, so its height includes the top
            // border strip already claimed above.
            if (point.Y < bounds.Y + captionHeight)
                return FormHitTest.Caption;

            if (point.X >= bounds.X && point.X < bounds.Right
                && point.Y >= bounds.Y && point.Y < bounds.Bottom)
                return FormHitTest.Client;

            return FormHitTest.Nowhere;
        }

        /// <summary>
        /// Paints the frame through a window device context whose origin is the window's top-left
        /// corner, clipped to rcClip minus the client rectangle, and hands it to OnNcPaint. A
        /// failure to obtain the DC becomes an exception, and the DC is released in finally even
        /// when painting throws.
        /// </summary>
        protected void PaintNcArea(Rectangle rcClip)
        {
            IntPtr hDC = IntPtr.Zero;
            try
            {
                hDC = NativeMethods.GetWindowDC(new HandleRef(this, Handle));
                if (hDC == IntPtr.Zero)
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());

                using (Graphics g = Graphics.FromHdc(hDC))
                {
                    // Rectangle.Empty stands for the whole window, in window-relative coordinates.
                    if (rcClip == Rectangle.Empty)
                        rcClip = new Rectangle(Point.Empty, Size);
                    g.SetClip(rcClip, CombineMode.Intersect);
                    // Bounds is in screen coordinates, so the client rectangle is shifted by
                    // Location into the DC's window-relative space before it is excluded. With
                    // Location (100,50), a client rectangle at (104,72) becomes (4,22). Excluding
                    // it keeps frame painting off the client controls.
                    var rcClient = GetClientRectangle(Bounds);
                    rcClient.Offset(-Location.X, -Location.Y);
                    g.ExcludeClip(rcClient);

                    PaintEventArgs e = new PaintEventArgs(g, rcClip);
                    OnNcPaint(e);
                }
            }
            finally
            {
                if (hDC != IntPtr.Zero)
                    NativeMethods.ReleaseDC(new HandleRef(this, Handle), hDC);
            }
        }

        /// <summary>
        /// Default frame: fills the whole window rectangle, moved to start at the origin, black
        /// while active and gray otherwise. The clip set in PaintNcArea limits the fill to the
        /// frame.
        /// </summary>
        protected virtual void OnNcPaint(PaintEventArgs e)
        {
            var r = Bounds;
            r.Offset(-r.X, -r.Y);
            using (Brush brush = new SolidBrush(_isNcActive ? Color.Black : Color.Gray))
            {
                e.Graphics.FillRectangle(brush, r);
            }
        }
    }
}
