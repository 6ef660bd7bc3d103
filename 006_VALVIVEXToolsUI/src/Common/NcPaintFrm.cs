/*
 * Replaces the system-drawn frame of a form with one computed and painted in managed code. WndProc
 * intercepts non-client messages: WM_NCCALCSIZE asks GetClientRectangle for the client area,
 * WM_NCPAINT and WM_NCACTIVATE paint through PaintNcArea and OnNcPaint, and WM_NCHITTEST is
 * answered by NcHitTest. Non-client mouse messages are raised as NcMouse events whose Handled flag
 * decides whether default processing runs. Derived forms override GetClientRectangle, NcHitTest
 * and OnNcPaint together and must keep them consistent, because sizing, hit testing and painting
 * all rely on the same frame layout. The normal bounds are remembered while the form is minimized
 * or maximized and put back on restore.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Common {
    /// <summary>
    /// This class is used to paint the non-client area of a form.
    /// You can create more drawing related to non-client area in OnNcPaint.
    /// </summary>
    public class NcPaintFrm : FormBase {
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

        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_THICKFRAME = 0x40000;
        private const int WS_SIZEBOX = 0x40000;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_BORDER = 0x800000;

        /// <summary>
        /// Set from the WM_NCACTIVATE wParam before each repaint so OnNcPaint can pick active or
        /// inactive colors.
        /// </summary>
        private bool _isNcActive;

        /// <summary>
        /// Bounds saved when the window leaves the Normal state; cleared once they are applied
        /// again.
        /// </summary>
        private Rectangle? restoreBounds;

        private System.ComponentModel.IContainer components;

        public NcPaintFrm() {
            InitializeComponent();

            // Assigned through base because the hidden FormBorderStyle property below always
            // throws on set.
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
        }

        /// <summary>
        /// For forms that pass their own scaling factor in percent (100 is no change, 021's forms), in
        /// place of the shared parameters' factor.
        /// </summary>
        public NcPaintFrm(int formScalingFactor) : this() {
            _formScalingFactor = formScalingFactor / 100f;
        }

        private readonly float? _formScalingFactor;

        protected override float CustomScalingFactor => _formScalingFactor ?? base.CustomScalingFactor;

        /// <summary>
        /// Shows the help file, at the topic's keyword when both are given (021's forms call it with their own URL and topic).
        /// </summary>
        protected void ShowHelp(string helpUrl, string helpTopic) {
            if (!string.IsNullOrEmpty(helpUrl) && !string.IsNullOrEmpty(helpTopic)) {
                ShowHelp(this, helpUrl, HelpNavigator.KeywordIndex, helpTopic);
            } else {
                Help.ShowHelp(this, helpUrl);
            }
        }

        protected bool IsNcActive {
            get {
                return _isNcActive;
            }
        }

        /// <summary>
        /// We should make this property inaccessible, because our Client does not implement the original system border 
        /// drawing, which will cause the client border being drawn incorrectly.
        /// </summary>
        [DispId(-504)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("This property has no reason for this form", true)]
        public new FormBorderStyle FormBorderStyle {
            // Reading returns the base value. Any use in compiled code is an error because of the
            // Obsolete attribute, and the setter always throws.
            get {
                return base.FormBorderStyle;
            }

            set {
                throw new InvalidOperationException("Setting of FormBorderStyle property has no reason for this form");
            }
        }

        public event EventHandler<NcMouseEventArgs> NcMouseDown;

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null handler; the other raisers follow the same
        /// pattern.
        /// </summary>
        protected virtual void OnNcMouseDown(NcMouseEventArgs e) {
            var handler = NcMouseDown;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event EventHandler<NcMouseEventArgs> NcMouseUp;

        protected virtual void OnNcMouseUp(NcMouseEventArgs e) {
            var handler = NcMouseUp;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event EventHandler<NcMouseEventArgs> NcMouseMove;

        protected virtual void OnNcMouseMove(NcMouseEventArgs e) {
            var handler = NcMouseMove;
            if (handler != null) {
                handler(this, e);
            }
        }

        public event HandledEventHandler NcMouseLeave;

        protected virtual void OnNcMouseLeave(HandledEventArgs e) {
            var handler = NcMouseLeave;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Calculate and resize the non-client area along with the client area. 
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        protected override void SetClientSizeCore(int x, int y) {
            // Sets the outer Size from the requested client size, then passes the requested x and
            // y to UpdateBounds so ClientSize reports them directly.
            this.Size = this.SizeFromClientSize(new Size(x, y));
            Rectangle bounds = this.Bounds;
            this.UpdateBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height, x, y);
        }

        /// <summary>
        /// Compute the size of the form (client + non-client).
        /// </summary>
        /// <param name="clientSize"></param>
        /// <returns>The size of the form</returns>
        protected override Size SizeFromClientSize(Size clientSize) {
            // GetClientRectangle applied to Rectangle.Empty returns a negative size equal to the
            // frame thickness, so subtracting it adds the frame. With a frame border of 4 and a
            // caption height of 23 the result is (-8, -29), and a 300x200 client becomes 308x229.
            var nonClientSize = GetClientRectangle(Rectangle.Empty).Size;
            clientSize.Width -= nonClientSize.Width;
            clientSize.Height -= nonClientSize.Height;
            return clientSize;
        }

        protected override void WndProc(ref Message m) {
            switch(m.Msg) {
                case WM_NCCALCSIZE: {
                        // The client rectangle is written back into the memory the message points
                        // to, which is how the window receives its new client area. base.WndProc
                        // is skipped, so the system frame size is never applied.
                        if (m.WParam == IntPtr.Zero) {
                            // WParam is FALSE : The lpRect contains the new coordinates of the window that has been moved
                            // or resized, that is, it is the proposed new window coordinates.
                            var rc = (NativeMethods.RECT)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.RECT));
                            Rectangle newRc = GetClientRectangle(rc.ToRectangle());
                            Marshal.StructureToPtr(new NativeMethods.RECT(newRc), m.LParam, false);
                        } else {
                            // WParam is TRUE : lParam Points to an NCCALCSIZE_PARAMS structure. The first RECT within it contains
                            // the proposed new window coordinates, and the remaining structures contain the old client area and 
                            // provide their new client area.
                            var ncCalcSizeParam = (NativeMethods.NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods.NCCALCSIZE_PARAMS));
                            Rectangle newRc = GetClientRectangle(ncCalcSizeParam.rgrc[0].ToRectangle());
                            ncCalcSizeParam.rgrc[0] = new NativeMethods.RECT(newRc);
                            Marshal.StructureToPtr(ncCalcSizeParam, m.LParam, false);
                        }

                        m.Result = IntPtr.Zero;
                        return;
                    }

                case WM_NCPAINT: {
                        // The whole frame is repainted and base processing is skipped, so no
                        // standard frame or caption is drawn.
                        PaintNcArea(Rectangle.Empty);
                        m.Result = IntPtr.Zero;
                        return;
                    }

                case WM_NCACTIVATE: {
                        // Stores the new active state before repainting so the frame color matches
                        // it. Returning 1 lets the activation change go ahead without base
                        // processing redrawing a caption.
                        _isNcActive = m.WParam != IntPtr.Zero;
                        PaintNcArea(Rectangle.Empty);
                        m.Result = new IntPtr(1);
                        return;
                    }

                case WM_NCHITTEST: {
                        // LParam holds the screen x in its low word and y in its high word, which
                        // the Point(int) constructor splits.
                        var point = new Point(m.LParam.ToInt32());
                        FormHitTest ht = NcHitTest(point);
                        m.Result = new IntPtr((int)ht);
                        return;
                    }

                case WM_NCMOUSEMOVE: {
                        // Leave tracking is requested on each move so that a WM_NCMOUSELEAVE
                        // follows when the pointer leaves the frame. The buttons come from the
                        // current mouse state, and WParam carries the hit-test code.
                        TrackNcMouseLeaveEvent();
                        var buttons = MouseButtons;
                        var hitTest = (FormHitTest)m.WParam.ToInt32();
                        var point = new Point(m.LParam.ToInt32());
                        var ncMouseEventArgs = new NcMouseEventArgs(hitTest, buttons, 0, point.X, point.Y, 0);
                        OnNcMouseMove(ncMouseEventArgs);
                        // Only a handled move skips the default window procedure; otherwise
                        // control falls through to base.WndProc at the end.
                        if (ncMouseEventArgs.Handled) {
                            m.Result = IntPtr.Zero;
                            return;
                        }

                    break;
                }

                case WM_NCMOUSELEAVE: {
                        var ncMouseLeaveArgs = new HandledEventArgs();
                        OnNcMouseLeave(ncMouseLeaveArgs);
                        if (ncMouseLeaveArgs.Handled) {
                            m.Result = IntPtr.Zero;
                            return;
                        }

                    break;
                }

                case WM_NCLBUTTONDOWN:
                case WM_NCRBUTTONDOWN:
                case WM_NCMBUTTONDOWN:
                case WM_NCXBUTTONDOWN: {
                        var button = MouseButtons.None;
                        if (m.Msg == WM_NCLBUTTONDOWN) {
                            button = MouseButtons.Left;
                        } else if (m.Msg == WM_NCMBUTTONDOWN) {
                            button = MouseButtons.Middle;
                        } else if (m.Msg == WM_NCRBUTTONDOWN) {
                            button = MouseButtons.Right;
                        } else if (m.Msg == WM_NCXBUTTONDOWN) {
                            button = ((m.WParam.ToInt32() >> 16) & 0xFFFF) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
                        }

                        var hitTest = (FormHitTest)unchecked((short)m.WParam.ToInt32());
                        var point = new Point(m.LParam.ToInt32());
                        var ncMouseEventArgs = new NcMouseEventArgs(hitTest, button, 1, point.X, point.Y, 0);
                        OnNcMouseDown(ncMouseEventArgs);
                        // A handled press, such as the close-button press in GraphicBaseFrm,
                        // returns 0 without calling base.WndProc.
                        if (ncMouseEventArgs.Handled) {
                            m.Result = IntPtr.Zero;
                            return;
                        }

                        break;
                    }

                case WM_NCLBUTTONUP:
                case WM_NCRBUTTONUP:
                case WM_NCMBUTTONUP:
                case WM_NCXBUTTONUP: {
                        var button = MouseButtons.None;
                        if (m.Msg == WM_NCLBUTTONUP) {
                            button = MouseButtons.Left;
                        } else if (m.Msg == WM_NCMBUTTONUP) {
                            button = MouseButtons.Middle;
                        } else if (m.Msg == WM_NCRBUTTONUP) {
                            button = MouseButtons.Right;
                        } else if (m.Msg == WM_NCXBUTTONUP) {
                            button = ((m.WParam.ToInt32() >> 16) & 0xFFFF) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
                        }

                        var hitTest = (FormHitTest)unchecked((short)m.WParam.ToInt32());
                        var point = new Point(m.LParam.ToInt32());
                        var ncMouseEventArgs = new NcMouseEventArgs(hitTest, button, 1, point.X, point.Y, 0);
                        OnNcMouseUp(ncMouseEventArgs);
                        if (ncMouseEventArgs.Handled) {
                            m.Result = IntPtr.Zero;
                            return;
                        }

                        break;
                    }

                case WM_WINDOWPOSCHANGED: {
                        // State and bounds are read before base.WndProc because base processing
                        // updates WindowState and Bounds. Leaving Normal saves the old bounds, and
                        // returning to Normal with saved bounds applies and clears them, so a
                        // restore gets back the exact earlier bounds.
                        var ws = WindowState;

                        var originalBounds = this.Bounds;
                        base.WndProc(ref m);

                        if (ws == FormWindowState.Normal && WindowState != FormWindowState.Normal) {
                            restoreBounds = originalBounds;
                        } else if (WindowState == FormWindowState.Normal && restoreBounds.HasValue) {
                            this.Bounds = restoreBounds.Value;
                            restoreBounds = null;
                        }

                        return;
                    }
            }

            base.WndProc(ref m);
        }

        private void TrackNcMouseLeaveEvent() {
            // Tracking is requested only while the cursor is inside the window but outside its
            // client rectangle, both in screen coordinates. A failing TrackMouseEvent is turned
            // into an exception from the last Win32 error.
            var cursorPos = Cursor.Position;

            var rc = this.Bounds;
            if (!rc.Contains(cursorPos)) {
                return;
            }

            var clientRect = GetClientRectangle(rc);
            if (clientRect.Contains(cursorPos)) {
                return;
            }

            var tme = new NativeMethods.TRACKMOUSEEVENT();
            tme.cbSize = (uint)Marshal.SizeOf(tme);
            // TME_NONCLIENT together with TME_LEAVE asks for WM_NCMOUSELEAVE instead of
            // WM_MOUSELEAVE.
            tme.dwFlags = NativeMethods.TME.TME_LEAVE | NativeMethods.TME.TME_NONCLIENT;
            tme.hWnd = this.Handle;
            if (!NativeMethods.TrackMouseEvent(ref tme)) {
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        /// <summary>
        ///  The size of the non-client area of the form.
        /// </summary>
        /// <remarks>What should be excluded from the bounds is decided here.</remarks>
        protected virtual Rectangle GetClientRectangle(Rectangle bounds) {
            // Called with screen bounds during sizing and hit testing, and with Rectangle.Empty by
            // SizeFromClientSize. It must therefore only shrink and shift the input relative to
            // itself and never depend on its absolute position.
            var borderSize = SystemInformation.FrameBorderSize;
            var captionSize = SystemInformation.CaptionHeight;          // The height of the caption
            bounds.Inflate(-borderSize.Width, -borderSize.Height);      // The border size

            bounds.Y += captionSize;                                    //adjust for caption (title bar)
            bounds.Height -= captionSize;

            bounds.Y -= 2;                                              // Get rid of the not drawn border under the title bar.
            bounds.Height += 2;
            return bounds;
        }

        /// <summary>
        /// The methods determine where the cursor is.
        /// </summary>
        /// <remarks>Caption or border or client</remarks>
        internal virtual FormHitTest NcHitTest(Point point) {
            // Checks run in order, corners, then edges, then caption, then client, so a point on
            // both a corner and an edge gets the corner code. With a border width of 4 and bounds
            // starting at X=100, a point at X=102 in the bottom border rows gives HTBOTTOMLEFT.
            var borderSize = SystemInformation.FrameBorderSize;
            var captionSize = SystemInformation.CaptionHeight;          // The height of the caption

            var rc = this.Bounds;

            // Horizontal resizing
            if (point.X < rc.X + borderSize.Width && point.Y >= rc.Bottom - borderSize.Height) {
                return FormHitTest.HTBOTTOMLEFT;
            }

            if (point.X >= rc.Right - borderSize.Width && point.Y >= rc.Bottom - borderSize.Height) {
                return FormHitTest.HTBOTTOMRIGHT;
            }

            if (point.X < rc.X + borderSize.Width && point.Y < rc.Y + borderSize.Height) {
                return FormHitTest.HTTOPLEFT;
            }

            if (point.X >= rc.Right - borderSize.Width && point.Y < rc.Y + borderSize.Height) {
                return FormHitTest.HTTOPRIGHT;
            }

            // Vertical resizing
            if (point.X < rc.X + borderSize.Width) {
                return FormHitTest.HTLEFT;
            }

            if (point.X >= rc.Right - borderSize.Width) {
                return FormHitTest.HTRIGHT;
            }

            if (point.Y < rc.Y + borderSize.Height) {
                return FormHitTest.HTTOP;
            }

            if (point.Y >= rc.Bottom - borderSize.Height) {
                return FormHitTest.HTBOTTOM;
            }

            // The caption test is measured from the window top, so its first rows overlap the top
            // border already claimed above.
            if (point.Y < rc.Y + captionSize) {
                return FormHitTest.HTCAPTION;
            }

            if (point.X >= rc.X && point.X < rc.Right && point.Y >= rc.Y && point.Y < rc.Bottom) {
                return FormHitTest.HTCLIENT;
            }

            return FormHitTest.HTNOWHERE;
        }

        protected void PaintNcArea(Rectangle rcClip) {
            // GetWindowDC covers the whole window, frame included, with its origin at the window's
            // top-left corner; this is why the client rectangle is shifted by -Location before it
            // is excluded. The DC is released in finally even if OnNcPaint throws.
            var hdc = IntPtr.Zero;
            try {
                hdc = NativeMethods.GetWindowDC(new HandleRef(this, Handle));
                if (hdc == IntPtr.Zero) {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }

                using (var g = Graphics.FromHdc(hdc)) {
                    // An empty clip rectangle means the whole window.
                    if (rcClip == Rectangle.Empty) {
                        rcClip = new Rectangle(Point.Empty, this.Size);
                    }

                    g.SetClip(rcClip, CombineMode.Intersect);

                    // Exclude the client area from the clip region to prevent flickering.
                    var clientRect = GetClientRectangle(Bounds);
                    clientRect.Offset(-Location.X, -Location.Y);
                    g.ExcludeClip(clientRect);

                    // The clip rectangle reaches OnNcPaint through the event args so overrides can
                    // skip pieces that lie outside it.
                    var e = new PaintEventArgs(g, rcClip);
                    OnNcPaint(e);
                }
            } finally {
                if (hdc != IntPtr.Zero) {
                    NativeMethods.ReleaseDC(new HandleRef(this, Handle), hdc);
                }
            }
        }

        /// <summary>
        /// Drawing methods to paint non-client area.
        /// </summary>
        /// <remarks>what color it will paint in which rectangle.</remarks>
        /// <param name="e"></param>
        protected virtual void OnNcPaint(PaintEventArgs e) {
            // The whole window rectangle is filled, but the client area is already excluded from
            // the clip, so only the frame takes the color.
            var bounds = this.Bounds;
            bounds.Offset(-bounds.X, -bounds.Y);

            using (Brush brush = new SolidBrush(_isNcActive ? Color.Black : Color.Gray)) {
                e.Graphics.FillRectangle(brush, bounds);           
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // NcPaintFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(404, 328);
            this.Name = "NcPaintFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NcPaintFrm";
            this.ResumeLayout(false);
        }
    }
}
