/*
 * Draws a custom window frame on top of NcPaintFrm: a one-pixel border, a header made of a caption
 * image stretched up to a close image at the right, the window text in white, and a blue gradient
 * footer with a fixed footer text. GetClientRectangle decides how much of the window the frame
 * takes. NcHitTest maps the header to caption and its top-right square to the close button, and
 * the non-client mouse overrides turn a left press and release there into Close. OnNcPaint paints
 * each piece and then removes it from the clip, so the final BackColor fill covers only the gaps
 * that remain.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Properties;

namespace VALVIVEX.Tools.UI.Common {
    public class GraphicBaseFrm : NcPaintFrm {
        /// <summary>
        /// Frame layout in pixels: the client area sits inside the border, inset by the side
        /// spaces, by the header plus TOP_SPACE at the top, and by BOTTOM_SPACE plus the footer at
        /// the bottom.
        /// </summary>
        private const int LEFT_SPACE = 16;
        private const int RIGHT_SPACE = 16;
        private const int HEADER_HEIGHT = 50;
        private const int TOP_SPACE = 8;
        private const int BOTTOM_SPACE = 8;
        private const int FOOTER_HEIGHT = 30;
        private const int FOOTER_RIGHT_PADDING = 12;
        private const int CAPTION_LEFT = 10;
        private const int CAPTION_HEIGHT = 15;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_THICKFRAME = 0x40000;
        private const int WS_SIZEBOX = 0x40000;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_BORDER = 0x800000;
        private static readonly int BORDER_SIZE = 1;
        /// <summary>
        /// Hit-test area of the close button, measured from the window's top-right corner just
        /// inside the border; only GetCloseButtonRectangle uses it, while the painted close image
        /// takes its size from HEADER_HEIGHT.
        /// </summary>
        private static readonly Size CLOSE_BUTTON_SIZE = new Size(64, 64);
        private static readonly Color DARK_BLUE_COLOR = Color.FromArgb(7, 124, 192);
        private static readonly Color LIGHT_BLUE_COLOR = Color.FromArgb(223, 236, 251);
        private static readonly Color DEFAULT_BACK_COLOR = Color.White;

        public GraphicBaseFrm() {
            InitializeComponent();
            BackColor = DEFAULT_BACK_COLOR;
        }

        /// <summary>
        /// Clears the WS_MAXIMIZEBOX bit from the style the base class supplies before the window
        /// is created.
        /// </summary>
        protected override CreateParams CreateParams {
            get {
                var cp = base.CreateParams;
                cp.Style &= ~WS_MAXIMIZEBOX;
                return cp;
            }
        }

        /// <summary>
        /// The base runs first so NcMouseDown subscribers can claim the press. An unclaimed left
        /// press on the close area is only marked Handled, which makes NcPaintFrm.WndProc return
        /// without default processing; the actual close waits for the release.
        /// </summary>
        protected override void OnNcMouseDown(NcMouseEventArgs e) {
            base.OnNcMouseDown(e);

            if (!e.Handled && e.Button == MouseButtons.Left && e.HitTest == FormHitTest.HTCLOSE) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// A left release over the close area closes the form, and marking it Handled keeps the
        /// release from reaching the default window procedure.
        /// </summary>
        protected override void OnNcMouseUp(NcMouseEventArgs e) {
            base.OnNcMouseUp(e);

            if (!e.Handled && e.Button == MouseButtons.Left && e.HitTest == FormHitTest.HTCLOSE) {
                e.Handled = true;
                Close();
            }
        }

        /// <summary>
        /// Shows a hand cursor over the close area but leaves Handled unset, so the move still goes
        /// through default processing.
        /// </summary>
        protected override void OnNcMouseMove(NcMouseEventArgs e) {
            base.OnNcMouseMove(e);

            if (e.HitTest == FormHitTest.HTCLOSE) {
                Cursor.Current = Cursors.Hand;
            }
        }

        protected override void OnNcMouseLeave(HandledEventArgs e) {
            base.OnNcMouseLeave(e);
        }

        /// <summary>
        ///  The size of the non-client area of the form.
        /// </summary>
        /// <remarks>
        ///  The size of the caption.<br />
        ///  The size of the boarder.<br />
        /// </remarks>
        protected override Rectangle GetClientRectangle(Rectangle bounds) {
            // Worked example: a window at (0,0) sized 800x600 gives (1,1,798,598) after the
            // border, then X=17 and Width=766, then Y=59 and Height=502, leaving 39 rows below the
            // client area for bottom space, footer and border. Passed Rectangle.Empty it yields
            // size (-34,-98), which SizeFromClientSize subtracts to add 34 and 98 to a client
            // size.
            bounds.Inflate(-BORDER_SIZE, -BORDER_SIZE);

            bounds.X += LEFT_SPACE;
            bounds.Width -= LEFT_SPACE;
            bounds.Width -= RIGHT_SPACE;

            bounds.Y += HEADER_HEIGHT;
            bounds.Height -= HEADER_HEIGHT;
            bounds.Y += TOP_SPACE;
            bounds.Height -= TOP_SPACE;
            bounds.Height -= BOTTOM_SPACE;
            bounds.Height -= FOOTER_HEIGHT;
            return bounds;
        }

        internal override FormHitTest NcHitTest(Point point) {
            var hitTest = base.NcHitTest(point);
            // The base reports HTCAPTION only within the system caption height and HTCLIENT below
            // it. Here every such point in the top HEADER_HEIGHT plus border rows becomes caption,
            // so the whole header drags the window.
            if (hitTest == FormHitTest.HTCLIENT) {
                var rc = this.Bounds;
                if (point.Y < rc.Y + HEADER_HEIGHT + BORDER_SIZE) {
                    hitTest = FormHitTest.HTCAPTION;
                }
            }

            // Only caption points can become HTCLOSE, so resize corners and edges that fall inside
            // the close square keep their resize codes.
            if (hitTest == FormHitTest.HTCAPTION) {
                var closeRect = GetCloseButtonRectangle();
                if (closeRect.Contains(point)) {
                    hitTest = FormHitTest.HTCLOSE;
                }
            }

            return hitTest;
        }

        /// <summary>
        /// Uses Bounds, which for a top-level form is in screen coordinates like the point passed
        /// to NcHitTest, and places the square against the right border just below the top border.
        /// </summary>
        private Rectangle GetCloseButtonRectangle() {
            var closeRect = this.Bounds;
            closeRect.X += closeRect.Width - CLOSE_BUTTON_SIZE.Width - BORDER_SIZE;
            closeRect.Y += BORDER_SIZE;
            closeRect.Size = CLOSE_BUTTON_SIZE;
            return closeRect;
        }

        protected override void OnNcPaint(PaintEventArgs e) {
            var bounds = this.Bounds;
            // PaintNcArea draws through a window DC whose origin is the window's top-left corner,
            // so the bounds are shifted to start at (0,0).
            bounds.Offset(-Location.X, -Location.Y);

            if (!bounds.IntersectsWith(e.ClipRectangle)) {
                return;
            }

            // Each strip is filled and then excluded from the clip, so no later fill, including
            // the final BackColor fill of the whole bounds, can paint over it. The color follows
            // IsNcActive, which NcPaintFrm updates on WM_NCACTIVATE.
            if (BORDER_SIZE > 0) {
                using (Brush brush = new SolidBrush(IsNcActive ? Color.Black : Color.Gray)) {
                    //Top border
                    var rect = new Rectangle(bounds.X, bounds.Y, bounds.Width, BORDER_SIZE);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.ExcludeClip(rect);

                    //Right border
                    rect = new Rectangle(bounds.Right - BORDER_SIZE, bounds.Y, BORDER_SIZE, bounds.Height);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.ExcludeClip(rect);

                    //Bottom border
                    rect = new Rectangle(bounds.X, bounds.Bottom - BORDER_SIZE, bounds.Width, BORDER_SIZE);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.ExcludeClip(rect);

                    //Left border
                    rect = new Rectangle(bounds.X, bounds.Y, BORDER_SIZE, bounds.Height);
                    e.Graphics.FillRectangle(brush, rect);
                    e.Graphics.ExcludeClip(rect);
                }

                // Everything after this is laid out inside the border.
                bounds.Inflate(-BORDER_SIZE, -BORDER_SIZE);
            }

            Rectangle closeButtonRect;

            // The close image is scaled to HEADER_HEIGHT with its aspect ratio kept, rounded to
            // the nearest pixel, and right-aligned; a 40x32 bitmap has ratio 1.25 and gets width
            // (int)(62.5 + 0.5) = 63. It is excluded from the clip before the header is drawn, so
            // the header images cannot cover it even when a narrow window makes them overlap.
            using (var closeBitmap = Resources.close) {
                var aspectRatio = (float)closeBitmap.Width / closeBitmap.Height;
                var closeButtonSize = new Size((int)((HEADER_HEIGHT * aspectRatio) + 0.5), HEADER_HEIGHT);
                closeButtonRect = new Rectangle(bounds.Location, closeButtonSize);
                closeButtonRect.X = bounds.Right - closeButtonRect.Width;
                if (closeButtonRect.IntersectsWith(e.ClipRectangle)) {
                    DrawImage(e.Graphics, closeBitmap, closeButtonRect);
                }

                e.Graphics.ExcludeClip(closeButtonRect);
            }

            Rectangle headerRect;
            // The header image starts at the top-left inside the border and is scaled to
            // HEADER_HEIGHT the same way as the close image.
            using (var headerColorBitmap = Resources.HeaderColor) {
                var aspectRatio = (float)headerColorBitmap.Width / headerColorBitmap.Height;
                var headerSize = new Size((int)((HEADER_HEIGHT * aspectRatio) + 0.5), HEADER_HEIGHT);
                headerRect = new Rectangle(bounds.Location, headerSize);
                if (headerRect.IntersectsWith(e.ClipRectangle))
                    DrawImage(e.Graphics, headerColorBitmap, headerRect);
            }

            // The gap between the header image and the close image is filled with the same bitmap
            // stretched to fit. When the header image already reaches the close image, the gap has
            // no positive width and nothing is drawn.
            Rectangle remainingHeaderRect = Rectangle.FromLTRB(headerRect.Right, headerRect.Top, closeButtonRect.Left, headerRect.Bottom);
            if (headerRect.Right < closeButtonRect.Left) {
                using (var headerColorBitmap = Resources.HeaderColor) {
                    if (remainingHeaderRect.IntersectsWith(e.ClipRectangle))
                        DrawImage(e.Graphics, headerColorBitmap, remainingHeaderRect);
                }
            }

            // The caption uses a 15-pixel bold sans-serif font at CAPTION_LEFT and is centred
            // vertically at (50 - 15) / 2 = 17. The previous TextRenderingHint is put back because
            // the Graphics belongs to PaintNcArea.
            if (Rectangle.Union(headerRect, remainingHeaderRect).IntersectsWith(e.ClipRectangle) && !String.IsNullOrEmpty(this.Text)) {
                TextRenderingHint hint = e.Graphics.TextRenderingHint;
                e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (Font captionFont = new Font(FontFamily.GenericSansSerif, CAPTION_HEIGHT, FontStyle.Bold, GraphicsUnit.Pixel)) {
                    e.Graphics.DrawString(Text, captionFont, Brushes.White, new Point(CAPTION_LEFT, (headerRect.Height - CAPTION_HEIGHT) / 2));
                }

                e.Graphics.TextRenderingHint = hint;
            }

            e.Graphics.ExcludeClip(headerRect);
            e.Graphics.ExcludeClip(remainingHeaderRect);

            // The footer is the bottom FOOTER_HEIGHT rows inside the border. It gets a vertical
            // light-to-dark blue gradient with the footer text centred on top.
            var footerRect = bounds;
            footerRect.Height = FOOTER_HEIGHT;
            footerRect.Y = bounds.Bottom - footerRect.Height;
            if (footerRect.IntersectsWith(e.ClipRectangle)) {
                var gradientRect = footerRect;
                gradientRect.Y--;                                // Adjust a pixel to prevent Transparency problem
                gradientRect.Height++;
                using (var brush = new LinearGradientBrush(gradientRect, LIGHT_BLUE_COLOR, DARK_BLUE_COLOR, LinearGradientMode.Vertical)) {
                    e.Graphics.FillRectangle(brush, footerRect);
                }

                DrawFooterText(e.Graphics, Resources.FOOTER_TEXT, footerRect, ContentAlignment.MiddleCenter);
            }

            e.Graphics.ExcludeClip(footerRect);

            // With border, close image, header and footer excluded here and the client area
            // excluded by PaintNcArea, only the spacing around the client area is left in the
            // clip, and it gets BackColor.
            if (!e.Graphics.IsClipEmpty) {
                using (var brush = new SolidBrush(BackColor)) {
                    e.Graphics.FillRectangle(brush, bounds);
                }
            }
        }

        /// <summary>
        /// TileFlipXY makes scaling sample mirrored copies of the image's own pixels at its edges,
        /// which keeps stretched edges from fading. The whole source image is always mapped onto
        /// destRect.
        /// </summary>
        private void DrawImage(Graphics g, Image image, Rectangle destRect) {
            using (var imgAttributes = new ImageAttributes()) {
                imgAttributes.SetWrapMode(WrapMode.TileFlipXY);
                g.DrawImage(image, destRect,
                      0, 0, image.Width, image.Height,
                      GraphicsUnit.Pixel, imgAttributes);
            }
        }

        /// <summary>
        /// Maps the ContentAlignment to horizontal and vertical StringAlignment values, and any
        /// value not listed keeps Near on that axis: TopLeft gives Near and Near, MiddleCenter
        /// gives Center and Center. Text is drawn unwrapped in white 9-point bold sans-serif, and
        /// the caller's TextRenderingHint is restored even if drawing throws.
        /// </summary>
        private void DrawFooterText(Graphics g, string text, Rectangle destRect, ContentAlignment textAlign) {
            StringAlignment halign = StringAlignment.Near;
            StringAlignment valign = StringAlignment.Near;

            switch (textAlign) {
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    valign = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    valign = StringAlignment.Far;
                    break;
            }

            switch (textAlign) {
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    halign = StringAlignment.Center;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    halign = StringAlignment.Far;
                    break;
            }

            TextRenderingHint hint = g.TextRenderingHint;
            try {
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                using (StringFormat sf = new StringFormat()) {
                    sf.Alignment = halign;
                    sf.LineAlignment = valign;
                    sf.FormatFlags = StringFormatFlags.NoWrap;
                    using (Font font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold)) {
                        using (SolidBrush brush = new SolidBrush(Color.White)) {
                            g.DrawString(text, font, brush, destRect, sf);
                        }
                    }
                }
            } finally {
                g.TextRenderingHint = hint;
            }
        }

        # region Windows Form Designer Generated Code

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
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(117, 24);
            this.pnlContainer.TabIndex = 0;
            // 
            // GraphicBaseFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1125, 660);
            this.Controls.Add(this.pnlContainer);
            this.Name = "GraphicBaseFrm";
            this.Text = "GraphicBaseFrm";
            this.ResumeLayout(false);
        }
        private System.ComponentModel.IContainer components;
        protected System.Windows.Forms.Panel pnlContainer;

        #endregion
    }
}
