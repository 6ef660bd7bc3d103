/*
 * Panel that paints itself as a rounded rectangle filled with BackColor and outlined with
 * BorderColor, over a copy of its parent's painting, so the area outside the curved corners shows
 * what lies beneath. OnPaintBackground first redraws the parent region under the panel through
 * PaintTransparentBackground, then builds the outline path from BorderWidth and BorderRadius. Each
 * border setter invalidates only when the value changes. The ShouldSerialize and Reset pairs let
 * the designer compare against the defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;

namespace ETrzby.UI
{
    internal class RoundCornerPanel : Panel
    {
        private const int DEFAULT_BORDER_WIDTH = 1;
        private const int DEFAULT_BORDER_RADIUS = 10;
        private static readonly Color DEFAULT_BORDER_COLOR = Color.Empty;
        private Color borderColor = DEFAULT_BORDER_COLOR;
        private int borderWidth = DEFAULT_BORDER_WIDTH;
        private int borderRadius = DEFAULT_BORDER_RADIUS;

        /// <summary>
        /// ResizeRedraw repaints the whole panel on resize, since the corner positions depend on
        /// its size. Double buffering with all painting in WM_PAINT draws the parent copy and the
        /// outline off-screen before they are shown.
        /// </summary>
        public RoundCornerPanel()
        {
            this.ResizeRedraw = true;
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();
        }

        //
        // borderStyle is not used

        [
            Browsable(false),
            EditorBrowsable(EditorBrowsableState.Never),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Obsolete("This property is not used in this control", true)
        ]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            // Assignments are ignored.
            set { }
        }

        //
        // background image is not used

        [
            Browsable(false),
            EditorBrowsable(EditorBrowsableState.Never),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Obsolete("This property is not used in this control", true)
        ]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            // Still forwarded to the base, though the compile-time error from Obsolete blocks any
            // use from code.
            set { base.BackgroundImage = value; }
        }

        [
            Browsable(false),
            EditorBrowsable(EditorBrowsableState.Never),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
            Obsolete("This property is not used in this control", true)
        ]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        //
        // border color

        [Category("Appearance"), Description("Specifies color of the control border")]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                if (this.BorderColor != value)
                {
                    borderColor = value;
                    this.Invalidate();
                }
            }
        }

        protected virtual bool ShouldSerializeBorderColor()
        {
            return this.BorderColor != DEFAULT_BORDER_COLOR;
        }

        protected virtual void ResetBorderColor()
        {
            this.BorderColor = DEFAULT_BORDER_COLOR;
        }

        //
        // border width

        [Category("Appearance"), Description("Specifies width of the control border")]
        public int BorderWidth
        {
            get { return borderWidth; }
            set
            {
                // Zero is accepted; negative values throw before anything changes.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");

                if (this.BorderWidth != value)
                {
                    borderWidth = value;
                    this.Invalidate();
                }
            }
        }

        protected virtual bool ShouldSerializeBorderWidth()
        {
            return this.BorderWidth != DEFAULT_BORDER_WIDTH;
        }

        protected virtual void ResetBorderWidth()
        {
            this.BorderWidth = DEFAULT_BORDER_WIDTH;
        }

        //
        // border radius

        [Category("Appearance"), Description("Specifies radius of the control corners")]
        public int BorderRadius
        {
            get { return borderRadius; }
            set
            {
                // A radius of zero skips every arc in OnPaintBackground and gives square corners.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");

                if (this.BorderRadius != value)
                {
                    borderRadius = value;
                    this.Invalidate();
                }
            }
        }

        protected virtual bool ShouldSerializeBorderRadius()
        {
            return this.BorderRadius != DEFAULT_BORDER_RADIUS;
        }

        protected virtual void ResetBorderRadius()
        {
           this.BorderRadius = DEFAULT_BORDER_RADIUS;
        }

        //
        // events
        //

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Radius and width scale by the average of the two factors, rounded half up. At factor
            // 1.5, a radius of 10 becomes 15 and a width of 1 becomes 2. Each setter also
            // invalidates the panel.
            float scale = (factor.Width + factor.Height) / 2;
            this.BorderRadius = (int)(this.BorderRadius * scale + 0.5F);
            this.BorderWidth = (int)(this.BorderWidth * scale + 0.5F);
            base.ScaleControl(factor, specified);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // vykresleni predka; je to GUI kompozitni prvek, potomci musi vypadat stejne jako predci
            this.PaintTransparentBackground(e.Graphics, this.ClientRectangle);

            // we need to align with the pixel grid
            var borderW = (float)this.BorderWidth;
            // Half the pen width offsets the path, so the stroke, which is centred on it, stays
            // inside the control. For a 100x50 control with border 1, the path starts at 0.5 and
            // spans 98 by 48.
            float borderRelZ = borderW / 2;
            float borderAbsZ = borderW / 2;
            float width = this.Width - borderW - 1;
            float height = this.Height - borderW - 1;
            var borderR = (float)this.BorderRadius;

            // kresleni ramecku se zaoblenymi rohy
            using (var path = new GraphicsPath())
            {
                // Sides and arcs are added clockwise from the top edge, and GraphicsPath joins
                // consecutive segments into one figure. With radius 10 in the 100x50 example, the
                // top line runs from x 10.5 to 87.5 and the top-right arc box starts at x 78.5 and
                // is 20 wide.
                path.AddLine(borderRelZ + borderR, borderAbsZ, borderRelZ + width - borderR - 1, borderAbsZ);
                // Each arc is added only for a positive radius, so a zero radius leaves just the
                // four lines meeting at square corners.
                if (borderR > 0) path.AddArc(borderRelZ + width - borderR * 2, borderAbsZ, borderR * 2, borderR * 2, 270, 90);
                path.AddLine(borderRelZ + width, borderAbsZ + borderR + 1, borderRelZ + width, borderAbsZ + height - borderR - 2);
                if (borderR > 0) path.AddArc(borderRelZ + width - borderR * 2, borderAbsZ + height - borderR * 2, borderR * 2, borderR * 2, 0, 90);
                path.AddLine(borderRelZ + width - borderR - 2, borderAbsZ + height, borderRelZ + borderR + 1, borderAbsZ + height);
                if (borderR > 0) path.AddArc(borderRelZ, borderAbsZ + height - borderR * 2, borderR * 2, borderR * 2, 90, 90);
                path.AddLine(borderRelZ, borderAbsZ + height - borderR - 1, borderRelZ, borderAbsZ + borderR);
                if (borderR > 0) path.AddArc(borderRelZ, borderAbsZ, borderR * 2, borderR * 2, 180, 90);
                path.CloseFigure();

                // Save and Restore keep the high-quality smoothing mode from carrying over to
                // later drawing on the same Graphics.
                GraphicsState state = null;
                try
                {
                    state = e.Graphics.Save();
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

                    using (var brushBackground = new SolidBrush(this.BackColor))
                    {
                        // The fill goes first so the border stroke is drawn over the fill's edge.
                        e.Graphics.FillPath(brushBackground, path);
                    }

                    using (var penBorder = new Pen(this.BorderColor, borderW))
                    {
                        e.Graphics.DrawPath(penBorder, path);
                    }
                }
                finally
                {
                    if (state != null)
                        e.Graphics.Restore(state);
                }
            }
        }

        /// <summary>
        /// Draws the parent's background and its own painting into this control's Graphics, limited
        /// to the part of the parent under clipRectangle. Without a parent, the system control
        /// color is used instead.
        /// </summary>
        private void PaintTransparentBackground(Graphics g, Rectangle clipRectangle)
        {
            // The clip is first offset by Location into parent coordinates, then cut to the
            // parent's client area.
            var parent = this.Parent;
            // vykresleni celeho predka
            if (parent != null)
            {
                // graficke oknko rodice
                clipRectangle.Offset(this.Location);
                // graficke okno potomka
                clipRectangle.Intersect(parent.ClientRectangle);

                // Skips drawing when the panel lies entirely outside the parent's client area.
                if (clipRectangle.Width > 0 && clipRectangle.Height > 0)
                {
                    // Shifting the origin by -Left,-Top makes parent coordinates land on panel
                    // pixels. With the panel at (20,30), parent point (20,30) is drawn at the
                    // panel's (0,0), and the clip (0,0,100,50) offset to (20,30,100,50) lines up.
                    // The later opposite translate restores the origin.
                    g.TranslateTransform(-this.Left, -this.Top);

                    // vykleslen predka
                    // vykreslovani potomka
                    using (var pe = new PaintEventArgs(g, clipRectangle))
                    {
                        // vykresleni pozadi rodice
                        this.InvokePaintBackground(parent, pe);
                        // vykresleni rodice
                        this.InvokePaint(parent, pe);
                    }

                    // uprava kreslici pozice zpet na puvodni pozici
                    g.TranslateTransform(this.Left, this.Top);
                }
            }
            else
                g.FillRectangle(System.Drawing.SystemBrushes.Control, clipRectangle);
        }
    }
}
