using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	/// <summary>
	/// Base of GraphicBaseFrm: a FormBase whose non-client area (frame and caption) the derived form paints and
	/// hit-tests itself. It turns the WM_NC* messages into the virtual NcHitTest, OnNcPaint and OnNcMouse* calls.
	/// (006 holds VALVIVEX.Tools.UI.Common.NcPaintFrm on its own FormBase; this part's forms need this part's FormBase.)
	/// </summary>
	public class NcPaintFrm : FormBase
	{
		private const int WM_NCPAINT = 0x0085, WM_NCACTIVATE = 0x0086, WM_NCHITTEST = 0x0084, WM_NCMOUSEMOVE = 0x00A0,
			WM_NCLBUTTONDOWN = 0x00A1, WM_NCLBUTTONUP = 0x00A2, WM_NCRBUTTONDOWN = 0x00A4, WM_NCRBUTTONUP = 0x00A5,
			WM_NCMOUSELEAVE = 0x02A2;

		private bool _isNcActive;

		public NcPaintFrm() { }

		public NcPaintFrm(int formScalingFactor) : base(formScalingFactor) { }

		/// <summary>Whether the frame is drawn in the active colours.</summary>
		protected bool IsNcActive => _isNcActive;

		protected virtual void OnNcMouseDown(NcMouseEventArgs e) { }

		protected virtual void OnNcMouseUp(NcMouseEventArgs e) { }

		protected virtual void OnNcMouseMove(NcMouseEventArgs e) { }

		protected virtual void OnNcMouseLeave(HandledEventArgs e) { }

		/// <summary>The client rectangle inside the given window bounds (the frame and caption are left out).</summary>
		protected virtual Rectangle GetClientRectangle(Rectangle bounds)
		{
			var border = SystemInformation.FrameBorderSize;
			bounds.Inflate(-border.Width, -border.Height);
			bounds.Y += SystemInformation.CaptionHeight;
			bounds.Height -= SystemInformation.CaptionHeight;
			return bounds;
		}

		/// <summary>Hit-tests a point in screen coordinates: client area, caption, or a sizing border.</summary>
		internal virtual FormHitTest NcHitTest(Point point)
		{
			var rc = Bounds;
			if (GetClientRectangle(rc).Contains(point))
				return FormHitTest.HTCLIENT;
			var border = SystemInformation.FrameBorderSize;
			bool left = point.X < rc.X + border.Width, right = point.X >= rc.Right - border.Width;
			bool top = point.Y < rc.Y + border.Height, bottom = point.Y >= rc.Bottom - border.Height;
			if (top) return left ? FormHitTest.HTTOPLEFT : right ? FormHitTest.HTTOPRIGHT : FormHitTest.HTTOP;
			if (bottom) return left ? FormHitTest.HTBOTTOMLEFT : right ? FormHitTest.HTBOTTOMRIGHT : FormHitTest.HTBOTTOM;
			if (left) return FormHitTest.HTLEFT;
			if (right) return FormHitTest.HTRIGHT;
			return FormHitTest.HTCAPTION;
		}

		/// <summary>Paints the non-client area; e.Graphics covers the whole window, e.ClipRectangle is the window in its own coordinates.</summary>
		protected virtual void OnNcPaint(PaintEventArgs e) { }

		protected void PaintNcArea()
		{
			if (!IsHandleCreated)
				return;
			IntPtr hdc = GetWindowDC(Handle);
			if (hdc == IntPtr.Zero)
				return;
			try
			{
				using (var g = Graphics.FromHdc(hdc))
				using (var e = new PaintEventArgs(g, new Rectangle(Point.Empty, Size)))
					OnNcPaint(e);
			}
			finally
			{
				ReleaseDC(Handle, hdc);
			}
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_NCHITTEST:
					m.Result = new IntPtr((int)NcHitTest(new Point(m.LParam.ToInt32())));
					return;
				case WM_NCPAINT:
					PaintNcArea();
					m.Result = IntPtr.Zero;
					return;
				case WM_NCACTIVATE:
					_isNcActive = m.WParam != IntPtr.Zero;
					PaintNcArea();
					m.Result = new IntPtr(1);
					return;
				case WM_NCMOUSELEAVE:
					var leave = new HandledEventArgs();
					OnNcMouseLeave(leave);
					if (leave.Handled) { m.Result = IntPtr.Zero; return; }
					break;
				case WM_NCMOUSEMOVE:
				case WM_NCLBUTTONDOWN:
				case WM_NCRBUTTONDOWN:
				case WM_NCLBUTTONUP:
				case WM_NCRBUTTONUP:
					var point = new Point(m.LParam.ToInt32());
					var button = m.Msg == WM_NCMOUSEMOVE ? MouseButtons
						: (m.Msg == WM_NCLBUTTONDOWN || m.Msg == WM_NCLBUTTONUP) ? MouseButtons.Left : MouseButtons.Right;
					var args = new NcMouseEventArgs((FormHitTest)m.WParam.ToInt32(), button, m.Msg == WM_NCMOUSEMOVE ? 0 : 1, point.X, point.Y, 0);
					if (m.Msg == WM_NCMOUSEMOVE) OnNcMouseMove(args);
					else if (m.Msg == WM_NCLBUTTONDOWN || m.Msg == WM_NCRBUTTONDOWN) OnNcMouseDown(args);
					else OnNcMouseUp(args);
					if (args.Handled) { m.Result = IntPtr.Zero; return; }
					break;
			}
			base.WndProc(ref m);
		}

		[DllImport("user32.dll")]
		private static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
	}
}
