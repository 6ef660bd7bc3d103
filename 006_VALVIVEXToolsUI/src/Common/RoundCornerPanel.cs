/*
 * Paints a panel as a filled rounded rectangle with a stroked border, letting the parent's drawing
 * show through the cut-off corners. Border color, width and radius live in private fields; each
 * setter repaints only on a real change, and the ShouldSerialize/Reset pairs let the designer skip
 * values equal to the defaults. On every paint, OnPaintBackground first has the parent draw itself
 * into this control's area, then builds the corner path from the current size and fills and
 * strokes it. DPI scaling resizes radius and width along with the bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Common
{
    /// <summary>
    /// Provides round-cornered panel
    /// </summary>
    public class RoundCornerPanel : Panel
    {
        #region Const

        /// <summary>
        /// Default border color
        /// Note, it is not Color.Black due to form property may be serialized and compared incorrectly on design time
        /// </summary>
        private static readonly Color DEFAULT_BORDER_COLOR = Color.Empty;
        /// <summary>
        /// Default border width
        /// </summary>
        private const int DEFAULT_BORDER_WIDTH = 1;
        /// <summary>
        /// Default border radius
        /// </summary>
        private const int DEFAULT_BORDER_RADIUS = 10;

        #endregion

        #region Private fields

        /// <summary>
        /// Color.Empty has zero alpha, so with the default color the border stroke is invisible
        /// until BorderColor is set.
        /// </summary>
        private Color borderColor = DEFAULT_BORDER_COLOR;
        private int borderWidth = DEFAULT_BORDER_WIDTH;
        private int borderRadius = DEFAULT_BORDER_RADIUS;

        #endregion

        /// <summary>
        /// ResizeRedraw is needed because the whole path depends on Width and Height; without it,
        /// growing the panel would repaint only the newly exposed strip. AllPaintingInWmPaint with
        /// OptimizedDoubleBuffer draws background and foreground into one buffer, so the parent's
        /// repaint and the fill do not appear as separate steps. UpdateStyles applies the new
        /// styles to the existing window.
        /// </summary>
        public RoundCornerPanel()
            : base()
        {
            // Redraw control when resized
            ResizeRedraw = true;
            // Enable double buffering and self painting
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();
        }

        #region oveeridden inherited properties:

        /// <summary>
        /// The setter discards every value, so the base border is never shown alongside the drawn
        /// one. The error-level Obsolete attribute turns any use in code into a compile error.
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Obsolete("This property is not used in this control", true)
        ]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            set { }
        }

        /// <summary>
        /// Hidden because OnPaintBackground never calls the base implementation, so a background
        /// image would never be drawn.
        /// </summary>
        [
        Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Obsolete("This property is not used in this control", true)
        ]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        /// <summary>
        /// The layout only affects the background image, which this control never paints.
        /// </summary>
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

        #endregion

        #region public properties:

        [
        Category("Appearance"),
        Description("Specifies color of the control border")
        ]
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                // Comparing first avoids a repaint when the same color is assigned again.
                if (BorderColor != value)
                {
                    borderColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The designer finds this method by its name; returning false keeps the default out of
        /// generated code, and ResetBorderColor backs the designer's Reset command.
        /// </summary>
        protected virtual bool ShouldSerializeBorderColor()
        {
            return (BorderColor != DEFAULT_BORDER_COLOR);
        }

        protected virtual void ResetBorderColor()
        {
            BorderColor = DEFAULT_BORDER_COLOR;
        }

        /// <summary>
        /// Indicates width of the control border
        /// </summary>
        /// <value>Specifies width of the control border</value>
        /// <remarks>Default value is 1</remarks>
        [
        Category("Appearance"),
        Description("Specifies width of the control border")
        ]
        public int BorderWidth
        {
            get { return borderWidth; }
            set
            {
                // Negative values are rejected before the comparison, so the field never goes
                // below zero; zero is accepted.
                if (value<0)
                    throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");
                if (BorderWidth != value)
                {
                    borderWidth = value;
                    Invalidate();
                }
            }
        }

        protected virtual bool ShouldSerializeBorderWidth()
        {
            return (BorderWidth != DEFAULT_BORDER_WIDTH);
        }

        protected virtual void ResetBorderWidth()
        {
            BorderWidth = DEFAULT_BORDER_WIDTH;
        }

        /// <summary>
        /// Indicates radius of control outer corners
        /// </summary>
        /// <value>Specifies radius of the cotrol corners</value>
        /// <remarks>Default value is 10</remarks>
        [
        Category("Appearance"),
        Description("Specifies radius of the control corners")
        ]
        public int BorderRadius
        {
            get { return borderRadius; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Value must be greater or equal to zero");
                if (BorderRadius != value)
                {
                    borderRadius = value;
                    Invalidate();
                }
            }
        }

        protected virtual bool ShouldSerializeBorderRadius()
        {
            return (BorderRadius != DEFAULT_BORDER_RADIUS);
        }

        protected virtual void ResetBorderRadius()
        {
            BorderRadius = DEFAULT_BORDER_RADIUS;
        }

        #endregion

        #region overridden inherited methods:

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Uses the average of the horizontal and vertical factors, rounded half up. At a
            // factor of 1.5, a radius of 10 becomes (int)(15 + 0.5) = 15 and a width of 1 becomes
            // 2. Both are set through their setters before the base call scales the bounds, so
            // each change also invalidates.
            var minFactor = (factor.Width + factor.Height) / 2;
            BorderRadius = (int)(BorderRadius * minFactor + 0.5f);
            BorderWidth = (int)(BorderWidth * minFactor + 0.5f);
            base.ScaleControl(factor, specified);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The parent is drawn first so that pixels outside the rounded path, notably the
            // corners, show the parent rather than a plain fill.
            PaintTransparentBackground(e.Graphics, ClientRectangle);
            // Determine border geometry
            var lineWidth = (float)BorderWidth;
            // The pen is centred on the path, so insetting by half the line width keeps the stroke
            // inside the client area. The values w and h drop one more pixel because the last
            // visible column is Width - 1. Example: Width 100 and BorderWidth 3 give left 1.5 and
            // w 96, so the right edge runs at 97.5 and the stroke covers 96 to 99.
            var left = lineWidth / 2;
            var top = lineWidth / 2;
            var w = Width - lineWidth - 1;
            var h = Height - lineWidth - 1;
            var radius = (float)BorderRadius;
            // Create rounded corner rectangle path
            using (GraphicsPath path = new GraphicsPath())
            {
                // The figure runs clockwise: top edge, top-right arc from 270 degrees, right edge,
                // bottom-right arc from 0, bottom edge, bottom-left arc from 90, left edge and
                // top-left arc from 180. Each arc sits in a square of side 2 * radius at its
                // corner and is joined to the end of the previous line within the same figure.
                path.AddLine(left + radius, top, left + w - radius - 1, top);
                if (radius > 0) path.AddArc(left + w - radius * 2, top, radius * 2, radius * 2, 270, 90);
                // Right
                path.AddLine(left + w, top + radius + 1, left + w, top + h - radius - 2);
                if (radius > 0) path.AddArc(left + w - radius * 2, top + h - radius * 2, radius * 2, radius * 2, 0, 90);
                // Bottom
                path.AddLine(left + w - radius - 2, top + h, left + radius + 1, top + h);
                if (radius > 0) path.AddArc(left, top + h - radius * 2, radius * 2, radius * 2, 90, 90);
                // Left
                path.AddLine(left, top + h - radius - 1, left, top + radius);
                if (radius > 0) path.AddArc(left, top, radius * 2, radius * 2, 180, 90);
                // Close
                path.CloseFigure();
                // Saving the state keeps HighQuality smoothing from carrying over into the
                // painting that follows on the same Graphics. The finally block restores it even
                // if a fill or draw throws, and the null check covers a Save that failed.
                GraphicsState state = null;
                try
                {
                    // Store graphics state
                    state = e.Graphics.Save();
                    // Set smoothing mode
                    e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    // Fill path
                    using (Brush brush = new SolidBrush(BackColor))
                        e.Graphics.FillPath(brush, path);
                    // Draw path (border)
                    using (Pen pen = new Pen(BorderColor, lineWidth))
                        e.Graphics.DrawPath(pen, path);
                }
                finally
                {
                    // Restore graphics state
                    if (state != null) e.Graphics.Restore(state);
                }
            }
        }

        /// <summary>
        /// Paints transparency of the control
        /// </summary>
        /// <param name="g">Graphics used to paint</param>
        /// <param name="clipRectangle">Rectangle in which to paint</param>
        /// <remarks>
        /// The method paints background of the control's container or its parent's container
        /// </remarks>
        private void PaintTransparentBackground(Graphics g, Rectangle clipRectangle)
        {
            // Offsetting by Location turns the client rectangle into parent coordinates, and the
            // intersection limits the request to the parent's client area. Example: a 100x50 panel
            // at (20, 30) asks the parent for (20, 30, 100, 50). A panel lying wholly outside that
            // area gets nothing drawn here.
            var container = Parent;
            if (container != null)
            {
                clipRectangle.Offset(Location);
                clipRectangle.Intersect(container.ClientRectangle);
                if ((clipRectangle.Width > 0) && (clipRectangle.Height > 0))
                {
                    // Shifting by -Left, -Top makes the parent's drawing at (20, 30) land at this
                    // control's (0, 0). The inverse shift afterwards restores control coordinates
                    // for the path drawn next. Only the parent's own background and Paint output
                    // are drawn, not its other child controls.
                    g.TranslateTransform(-Left, -Top);
                    using (PaintEventArgs pe = new PaintEventArgs(g, clipRectangle))
                    {
                        InvokePaintBackground(container, pe);
                        InvokePaint(container, pe);
                    }
                    g.TranslateTransform(Left, Top);
                }
            }
            else
            {
                // Erase background
                g.FillRectangle(SystemBrushes.Control, clipRectangle);
            }
        }
        #endregion
    }
}
