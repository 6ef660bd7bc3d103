/*
 * Panel that draws a filled rounded rectangle with a border and lets the parent show through
 * outside the curved corners. OnPaintBackground first paints the parent's background and content
 * into the panel's area. It then builds one closed path inset by half the border width and uses it
 * for both fill and border. BorderColor, BorderWidth and BorderRadius invalidate only when their
 * value changes, and ScaleControl rescales width and radius during control scaling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace valvivex.eneschopenka.UI.Tools.UI.Common {
	public class RoundCornerPanel: Panel {
		private static readonly Color DEFAULT_BORDER_COLOR = Color.Empty;
		private const int DEFAULT_BORDER_WIDTH = 1;
		private const int DEFAULT_BORDER_RADIUS = 10;

		private IContainer components;

		private Color borderColor = DEFAULT_BORDER_COLOR;
		private int borderWidth = DEFAULT_BORDER_WIDTH;
		private int borderRadius = DEFAULT_BORDER_RADIUS;

		public RoundCornerPanel() {
			// ResizeRedraw makes a resize repaint the whole control, since the corners depend on
			// the full size; double buffering keeps the parent-then-panel painting from
			// flickering.
			ResizeRedraw = true;
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			UpdateStyles();
		}

		#region non-browsable properties

		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Obsolete("This property is not used in this control", true)
		]
		public new BorderStyle BorderStyle {
			get { return base.BorderStyle; }
			// Assignments are ignored, so the base border style never changes through this
			// property.
			set { }
		}

		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Obsolete("This property is not used in this control", true)
		]
		public override Image BackgroundImage {
			get { return base.BackgroundImage; }
			set { base.BackgroundImage = value; }
		}

		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Obsolete("This property is not used in this control", true)
		]
		public override ImageLayout BackgroundImageLayout {
			get { return base.BackgroundImageLayout; }
			set { base.BackgroundImageLayout = value; }
		}

		#endregion

		[Category("Appearance")]
		[Description("Specifies color of the control border")]
		public Color BorderColor {
			get { return borderColor; }
			set {
				if (BorderColor != value) {
					borderColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// By the designer convention, the property is written to designer code only when it
		/// differs from the default, and the matching Reset method restores that default.
		/// </summary>
		protected virtual bool ShouldSerializeBorderColor() {
			return BorderColor != DEFAULT_BORDER_COLOR;
		}

		protected virtual void ResetBorderColor() {
			BorderColor = DEFAULT_BORDER_COLOR;
		}

		[Category("Appearance")]
		[Description("Specifies width of the control border")]
		public int BorderWidth {
			get { return borderWidth; }
			set {
				// Negative widths are rejected; zero is accepted.
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");

				if (BorderWidth != value) {
					borderWidth = value;
					Invalidate();
				}
			}
		}

		protected virtual bool ShouldSerializeBorderWidth() {
			return BorderWidth != DEFAULT_BORDER_WIDTH;
		}

		protected virtual void ResetBorderWidth() {
			BorderWidth = DEFAULT_BORDER_WIDTH;
		}

		[Category("Appearance")]
		[Description("Specifies radius of the control corners")]
		public int BorderRadius {
			get { return borderRadius; }
			set {
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");

				if (BorderRadius != value) {
					borderRadius = value;
					Invalidate();
				}
			}
		}

		protected virtual bool ShouldSerializeBorderRadius() {
			return BorderRadius != DEFAULT_BORDER_RADIUS;
		}

		protected virtual void ResetBorderRadius() {
			BorderRadius = DEFAULT_BORDER_RADIUS;
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
			// Width and height factors are averaged and each result rounded to the nearest
			// integer: for a factor of 1.5 both ways, a radius of 10 becomes 15 and a width of 1
			// becomes 2.
			float scale = (factor.Width + factor.Height) / 2;
			BorderRadius = (int)(BorderRadius * scale + 0.5f);
			BorderWidth = (int)(BorderWidth * scale + 0.5f);

			base.ScaleControl(factor, specified);
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			// Painting the parent first means pixels outside the rounded path keep the parent's
			// look instead of the panel's back color.
			PaintTransparentBackground(e.Graphics, ClientRectangle);

			float left = BorderWidth;
			// The path is moved in by half the border width because the pen is centered on the
			// path: with Width 100 and BorderWidth 2 the right edge lies at x = 1 + 97 = 98, and
			// the 2-pixel stroke covers 97 to 99, inside the control.
			float adjust = (float)BorderWidth / 2;
			// Equal to adjust; it serves as the vertical inset for the top edge and the arc
			// origins.
			float diameter = (float)BorderWidth / 2;
			float borderRight = Width - left - 1;
			float borderBottom = Height - left - 1;
			// A radius of 0 skips every arc, leaving square corners joined by the straight edges.
			float radius = BorderRadius;

			//Use this path for both filling and drawing the border
			using (GraphicsPath path = new GraphicsPath()) {
				//Top border
				path.AddLine(adjust + radius, diameter, adjust + borderRight - radius - 1, diameter);
				//Top right corner
				if (radius > 0) path.AddArc(adjust + borderRight - (radius * 2), diameter, radius * 2, radius * 2, 270, 90);
				//Right border
				path.AddLine(adjust + borderRight, diameter + radius + 1, adjust + borderRight, diameter + borderBottom - radius - 2);
				//Bottom right corner
				if (radius > 0) path.AddArc(adjust + borderRight - (radius * 2), diameter + borderBottom - (radius * 2), radius * 2, radius * 2, 0, 90);
				//Bottom border
				path.AddLine(adjust + borderRight - radius - 2, diameter + borderBottom, adjust + radius + 1, diameter + borderBottom);
				//Bottom left corner
				if (radius > 0) path.AddArc(adjust, diameter + borderBottom - (radius * 2), radius * 2, radius * 2, 90, 90);
				//Left border
				path.AddLine(adjust, diameter + borderBottom - radius - 1, adjust, diameter + radius);
				//Top left corner
				if (radius > 0) path.AddArc(adjust, diameter, radius * 2, radius * 2, 180, 90);
				path.CloseFigure();

				GraphicsState state = null;
				try {
					// The state is saved so the smoothing mode change does not carry into later
					// painting on the same Graphics object.
					state = e.Graphics.Save();
					e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

					using (Brush brush = new SolidBrush(BackColor)) {
						e.Graphics.FillPath(brush, path);
					}

					// The pen is the full border width, and the fill comes first so the border is
					// drawn on top of it.
					using (Pen pen = new Pen(BorderColor, left)) {
						e.Graphics.DrawPath(pen, path);
					}
				}
				finally {
					if (state != null) {
						e.Graphics.Restore(state);
					}
				}

			}
		}

		private void PaintTransparentBackground(Graphics g, Rectangle clipRectangle) {
			Control parent = Parent;
			if (parent != null) {
				// The clip rectangle is moved into parent coordinates and trimmed to the parent's
				// client area; if nothing remains, the parent is not asked to paint.
				clipRectangle.Offset(Location);
				clipRectangle.Intersect(parent.ClientRectangle);

				if (clipRectangle.Width > 0 && clipRectangle.Height > 0) {
					// Translating by minus the panel location lets the parent paint at its own
					// coordinates while the output lands in this panel; the transform is undone
					// right after.
					g.TranslateTransform(-Left, -Top);

					using (PaintEventArgs pe = new PaintEventArgs(g, clipRectangle)) {
						InvokePaintBackground(parent, pe);
						InvokePaint(parent, pe);
					}

					g.TranslateTransform(Left, Top);
				}
			}
			else {
				//If the parent is null, paint in the default System.Drawing.Color.
				g.FillRectangle(SystemBrushes.Control, clipRectangle);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null)
					components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
	}
}
