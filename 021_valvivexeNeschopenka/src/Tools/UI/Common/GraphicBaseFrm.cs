/*
 * Base form that paints its own frame: a one-pixel border, a bitmap header with caption and close
 * image, and a gradient footer with optional help and settings icons around the client area.
 * GetClientRectangle, NcHitTest and OnNcPaint all lay out the frame from the same constants.
 * NcHitTest turns header points into caption or close hits and footer icon points into help or
 * object hits. The non-client mouse handlers then mark left presses on those areas handled and act
 * on release by closing, showing help or raising SettingsClick. Subclasses supply the caption,
 * header bitmap and footer text through virtual properties.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using valvivex.eNeschopenka.UI;
using valvivex.eNeschopenka.Properties;

namespace valvivex.eNeschopenka.Tools.UI.Common
{
	public class GraphicBaseFrm : VALVIVEX.Tools.UI.Common.NcPaintFrm
	{
		/// <summary>
		/// Border thickness in pixels; GetClientRectangle subtracts it on each side, every button
		/// rectangle is offset by it, and OnNcPaint draws lines of this width.
		/// </summary>
		private static readonly Int32 BORDER_SIZE = 1;
		private static readonly Color DARK_BLUE_COLOR = Color.FromArgb(7, 124, 192);
		private static readonly Color LIGHT_BLUE_COLOR = Color.FromArgb(223, 236, 251);
		/// <summary>
		/// Hit-test size of the close area in the top-right corner; the painted close image is
		/// sized from its own aspect ratio at HEADER_HEIGHT instead.
		/// </summary>
		private static readonly Size CLOSE_BUTTON_SIZE = new Size(64, 64);
		private static readonly Color DEFAULT_BACK_COLOR = Color.White;
		private static readonly Point CAPTION_LOCATION = new Point(10, 40);

		private const int FOOTER_RIGHT_PADDING = 12;

		private const Int32 LEFT_SPACE = 16;
		private const Int32 RIGHT_SPACE = 16;
		/// <summary>
		/// Height of the top band that is reserved above the client area, treated as caption for
		/// hit testing and used as the drawn height of the header and close images.
		/// </summary>
		private const Int32 HEADER_HEIGHT = 50;
		private const Int32 TOP_SPACE = 8;
		private const Int32 BOTTOM_SPACE = 8;
		private const Int32 FOOTER_HEIGHT = 30;
		/// <summary>
		/// Nominal caption text height, used only to centre the caption vertically in the header:
		/// (50 - 15) / 2 = 17 pixels from the top.
		/// </summary>
		private const Int32 CAPTION_HEIGHT = 15;

		private const Int32 FOOTER_BUTTONS_SPACING = 5;
		private const Int32 FOOTER_BUTTONS_LEFT_PADDING = 5;

		
        private const Int32 WS_MAXIMIZEBOX = 0x00010000;  // Has maximize button
        private const Int32 WS_MINIMIZEBOX = 0x00020000;  // Has minimize button
        private const Int32 WS_THICKFRAME = 0x00040000;  // Has sizing handles
        private const Int32 WS_SIZEBOX = 0x00040000;  // Same as WS_THICKFRAME
        private const Int32 WS_SYSMENU = 0x00080000;  // Has system menu
        private const Int32 WS_BORDER = 0x00800000;   // Has thin-line border

		/// <summary>
		/// Contains the settings button state.
		/// </summary>
		private Boolean _settingsButtonVisible;
		
		/// <summary>
		/// Contains the help button state.
		/// </summary>
		private Boolean _helpButtonVisible;

		/// <summary>
		/// General required stuff.
		/// </summary>
		private System.ComponentModel.IContainer components;

        public GraphicBaseFrm()
        {
            this.InitializeComponent();

            // Setup the background color
            this.BackColor = DEFAULT_BACK_COLOR;
        }

		public GraphicBaseFrm(Int32 formScalingFactor) : base(formScalingFactor)
		{
			this.InitializeComponent();

			// Setup the background color
			this.BackColor = DEFAULT_BACK_COLOR;
		}

        /// <summary>
        /// Text drawn in white over the header; when it is null or empty no caption is drawn.
        /// </summary>
        public virtual String Caption
        {
            get
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// OnNcPaint disposes the bitmap returned here after drawing it, so an override must return
        /// an instance that may be disposed on each call.
        /// </summary>
        public virtual Bitmap HeaderBitmap
        {
            get
            {
                return Resources.HeaderColor;
            }
        }

        /// <summary>
        /// Text centred in the footer band on every non-client paint.
        /// </summary>
        public virtual String Footer
        {
            get
            {
                return Resources.FOOTER_TEXT;
            }
        }

		/// <summary>
		/// Clears the maximize-box bit from the style the base produces, so the window is created
		/// without a maximize button.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams param = base.CreateParams;
				param.Style &= ~WS_MAXIMIZEBOX;

				return param;
			}
		}

		[DefaultValue(false)]
		public Boolean SettingsButtonVisible
		{
			get
			{
				return this._settingsButtonVisible;
			}

			set
			{
				if (SettingsButtonVisible != value)
					this._settingsButtonVisible = value;
			}
		}

		/// <summary>
		/// Raised from OnNcMouseUp when the left button is released over the settings icon while
		/// SettingsButtonVisible is true.
		/// </summary>
		public event HandledEventHandler SettingsClick;
		protected virtual void OnSettingsClick(HandledEventArgs e)
		{
			if (SettingsClick != null)
				SettingsClick(this, e);
		}
        /// <summary>
        /// Starts from UIHelper.HelpUrl when the form is constructed, while HelpTopic starts empty;
        /// both are passed to ShowHelp by F1 and by a click on the help icon.
        /// </summary>
        private string helpUrl = UIHelper.HelpUrl;
        private string helpTopic = "";
        public string HelpUrl
        {
            get { return helpUrl; }
            set { helpUrl = value; }
        }
        public string HelpTopic
        {
            get { return helpTopic; }
            set { helpTopic = value; }
        }
        [DefaultValue(false)]
        public Boolean HelpButtonVisible
        {
            get
            {
                return this._helpButtonVisible;
            }

            set
            {
                if (HelpButtonVisible != value)
                    this._helpButtonVisible = value;
            }
        }

        /// <summary>
        /// Ignores e and opens help for the current HelpUrl and HelpTopic; exceptions thrown by
        /// ShowHelp propagate to the caller here.
        /// </summary>
        protected virtual void OnHelpClick(HandledEventArgs e)
        {
            ShowHelp(helpUrl, helpTopic);
        }

		/// <summary>
		/// F1 opens help only while the help icon is visible; any exception from ShowHelp is
		/// swallowed and the key is reported as handled so it goes no further. Every other key, and
		/// F1 with help hidden, goes to the base.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
            if (keyData == Keys.F1 && HelpButtonVisible)
            {
                try
                {
                    ShowHelp(helpUrl, helpTopic);
                }
                catch
                {
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

		/// <summary>
		/// Marks left presses on the close, help and settings areas as handled; the matching action
		/// runs on release in OnNcMouseUp.
		/// </summary>
		protected override void OnNcMouseDown(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseDown(e);

			if (!e.Handled && e.Button == MouseButtons.Left)
			{
				if (e.HitTest == FormHitTest.HTCLOSE)
				{
					e.Handled = true;
				}
				else if (e.HitTest == FormHitTest.HTHELP)
				{
					e.Handled = true;
				}
				else if (SettingsButtonVisible && PointIsWithinSettingsButton(e.Location))
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Acts on a left release nothing earlier handled: a close hit closes the form, a help hit
		/// shows help while the help icon is visible, and a point in the settings icon raises
		/// SettingsClick while it is visible.
		/// </summary>
		protected override void OnNcMouseUp(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseUp(e);

			if (!e.Handled)
			{
                if (e.HitTest == FormHitTest.HTCLOSE && e.Button == MouseButtons.Left)
                {
                    e.Handled = true;
                    Close();
                }
                else if (HelpButtonVisible && e.HitTest == FormHitTest.HTHELP && e.Button == MouseButtons.Left)
                {
                    e.Handled = true;
                    OnHelpClick(new HandledEventArgs());
                }
                else if (e.Button == MouseButtons.Left && SettingsButtonVisible && PointIsWithinSettingsButton(e.Location))
                {
                    e.Handled = true;
                    OnSettingsClick(new HandledEventArgs());
                }
			}
		}

		protected override void OnNcMouseMove(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseMove(e);

            // Shows a hand cursor over the clickable areas; elsewhere the cursor is left as the
            // base set it.
            if (e.HitTest == FormHitTest.HTCLOSE ||
                (HelpButtonVisible && e.HitTest == FormHitTest.HTHELP) ||
				(SettingsButtonVisible && PointIsWithinSettingsButton(e.Location)))
			{
				Cursor.Current = Cursors.Hand;
			}
		}

		protected override void OnNcMouseLeave(HandledEventArgs e)
		{
			base.OnNcMouseLeave(e);
		}

		/// <summary>
		/// Reserves the border, side spaces, header plus top space, and bottom space plus footer.
		/// Example: bounds (0,0,902,600) shrink to (1,1,900,598), then to X 17 width 868, Y 59
		/// height 540, and finally height 502.
		/// </summary>
		protected override Rectangle GetClientRectangle(Rectangle bounds)
		{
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

		/// <summary>
		/// Refines the base result: a client hit above the header line becomes a caption hit, so
		/// the header drags the window; a point in the settings rectangle becomes HTOBJECT and one
		/// in the help rectangle HTHELP, without checking the visibility flags. Any caption hit,
		/// including one from the base, becomes HTCLOSE inside the close rectangle.
		/// </summary>
		internal override FormHitTest NcHitTest(Point point)
		{
            FormHitTest hit = base.NcHitTest(point);
			if (hit == FormHitTest.HTCLIENT)
			{
				// point is compared in the same coordinates as Bounds, so the header band is
				// measured from the window's top edge.
				if (point.Y < (this.Bounds.Y + HEADER_HEIGHT + BORDER_SIZE))
				{
					hit = FormHitTest.HTCAPTION;
				}
				else if (PointIsWithinSettingsButton(point))
				{
					hit = FormHitTest.HTOBJECT;
				}
                else
                {
                    Rectangle helpButtonRect = GetHelpButtonRectangle();
                    if (helpButtonRect.Contains(point))
                        hit = FormHitTest.HTHELP;
                }
			}

			if (hit == FormHitTest.HTCAPTION)
			{
				if (GetCloseButtonRectangle().Contains(point))
					hit = FormHitTest.HTCLOSE;
			}

			return hit;
		}

		/// <summary>
		/// Top-right 64x64 square just inside the border, in Bounds coordinates; for Bounds
		/// (100,100,900,600) it starts at X 935, Y 101.
		/// </summary>
		private Rectangle GetCloseButtonRectangle()
		{
			Rectangle bounds = this.Bounds;

			bounds.X += bounds.Width - CLOSE_BUTTON_SIZE.Width - BORDER_SIZE;
			bounds.Y += BORDER_SIZE;

			bounds.Size = CLOSE_BUTTON_SIZE;

			return bounds;
		}

        /// <summary>
        /// Bottom-left 32x32 square inside the border and left padding, in Bounds coordinates; for
        /// Bounds (100,100,900,600) it starts at X 106, Y 667.
        /// </summary>
        private Rectangle GetHelpButtonRectangle()
        {
            Size helpButtonSize = new Size(32, 32);

            Rectangle bounds = this.Bounds;
            bounds.X += (BORDER_SIZE + FOOTER_BUTTONS_LEFT_PADDING);
            bounds.Y += (bounds.Height - helpButtonSize.Height - BORDER_SIZE);
            bounds.Size = helpButtonSize;

            return bounds;
        }

        /// <summary>
        /// Same size as the help square, shifted right by its width plus FOOTER_BUTTONS_SPACING, 32
        /// + 5 = 37 pixels, so X 143 in the example above.
        /// </summary>
        private Rectangle GetSettingsButtonRectangle()
        {
            Rectangle bounds = GetHelpButtonRectangle();
            bounds.Offset((bounds.Width + FOOTER_BUTTONS_SPACING), 0);

            return bounds;
        }

        private Boolean PointIsWithinSettingsButton(Point ptScreen)
        {
			Rectangle rect = GetSettingsButtonRectangle();
            return rect.Contains(ptScreen);
        }

		/// <summary>
		/// Paints the whole frame, excluding each finished piece from the clip so later fills
		/// cannot overdraw it; the last step fills with white whatever of the window is still
		/// inside the clip.
		/// </summary>
		protected override void OnNcPaint(PaintEventArgs e)
		{
			// Bounds is turned into window coordinates by subtracting Location, since painting
			// starts at the window's top-left corner.
			Rectangle rect = this.Bounds;

			// Offset location
			rect.Offset(-this.Location.X, -this.Location.Y);

			// Only draw the bits that we need to
			if (!rect.IntersectsWith(e.ClipRectangle))
				return;

			// Draw the border
			if (BORDER_SIZE > 0)
			{
				// Border is black while the non-client area is active and gray otherwise; the
				// edges are drawn top, right, bottom, left.
				using (Brush brush = new SolidBrush(this.IsNcActive ? Color.Black : Color.Gray))
				{
					Rectangle r;
					r = new Rectangle(rect.X, rect.Y, rect.Width, BORDER_SIZE);
					e.Graphics.FillRectangle(brush, r);
					e.Graphics.ExcludeClip(r);

					r = new Rectangle(
						rect.Right - BORDER_SIZE, rect.Y,
						BORDER_SIZE, rect.Height);
					e.Graphics.FillRectangle(brush, r);
					e.Graphics.ExcludeClip(r);

					r = new Rectangle(
						rect.X, rect.Bottom - BORDER_SIZE,
						rect.Width, BORDER_SIZE);
					e.Graphics.FillRectangle(brush, r);
					e.Graphics.ExcludeClip(r);

					r = new Rectangle(rect.X, rect.Y, BORDER_SIZE, rect.Height);
					e.Graphics.FillRectangle(brush, r);
					e.Graphics.ExcludeClip(r);
				} // brush


				// All later pieces are laid out inside the border.
				rect.Inflate(-BORDER_SIZE, -BORDER_SIZE);
			}

            // Draw the header
            Rectangle headerRect;
            // The header image keeps its aspect ratio at HEADER_HEIGHT: a 200x100 bitmap gives
            // ratio 2 and width 2 * 50 + 0.5 truncated to 100, placed at the inner top-left
            // corner.
            using (Bitmap header = this.HeaderBitmap)
			{
                float widthRatio = (Single)header.Width / (Single)header.Height;
                Size headerSize = new Size((Int32)((HEADER_HEIGHT * widthRatio) + 0.5f), HEADER_HEIGHT); 
                headerRect = new Rectangle(rect.Location, headerSize);
                

				if (headerRect.IntersectsWith(e.ClipRectangle))
				{
                    DrawImage(e.Graphics, header, headerRect);
				}
			} // header

            Rectangle closeButtonRect;
            // Draw the close button
            using (Bitmap closeButton = eNeschopenka.Properties.Resources.Close3)
			{
                float widthRatio = (Single)closeButton.Width / (Single)closeButton.Height;
                Size closeButtonSize = new Size((Int32)((HEADER_HEIGHT * widthRatio) + 0.5f), HEADER_HEIGHT);
                closeButtonRect = new Rectangle(rect.Location, closeButtonSize);

                // Moves the close image flush with the inner right edge; it is excluded from the
                // clip whether or not it was drawn, so the fill strip and interior never cover it.
                closeButtonRect.X = rect.Right - closeButtonRect.Width;
				if (closeButtonRect.IntersectsWith(e.ClipRectangle))
                {
                    DrawImage(e.Graphics, closeButton, closeButtonRect);
				}
                e.Graphics.ExcludeClip(closeButtonRect);
			} // closeButton

            // Draw the fill color
            Rectangle headerFillRect = Rectangle.FromLTRB(headerRect.Right, headerRect.Top, closeButtonRect.Left, headerRect.Bottom);
            // The strip between header image and close image is filled by stretching HeaderColor;
            // when the two images meet or overlap nothing is drawn there.
            if (headerRect.Right < closeButtonRect.Left)
            {                
                using (Bitmap header = eNeschopenka.Properties.Resources.HeaderColor)
                {
                    if (headerFillRect.IntersectsWith(e.ClipRectangle))
                    {
                        DrawImage(e.Graphics, header, headerFillRect);
                    }
                }
            }
            
			// Draw the caption
			if (Rectangle.Union(headerRect, headerFillRect).IntersectsWith(e.ClipRectangle))
			{
				// Caption goes at x 10 in window coordinates, centred vertically using
				// CAPTION_HEIGHT, and the caller's text hint is restored afterwards.
				if (!String.IsNullOrEmpty(Caption))
				{
					TextRenderingHint textHint = e.Graphics.TextRenderingHint;
					e.Graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
					using (Font font = new Font(FontFamily.GenericSansSerif, 15, FontStyle.Bold, GraphicsUnit.Pixel))
					{
						e.Graphics.DrawString(
							this.Caption, font, Brushes.White,
                            new Point(10, (headerRect.Height - CAPTION_HEIGHT) / 2));
					}
					e.Graphics.TextRenderingHint = textHint;
				}
			}
            e.Graphics.ExcludeClip(headerRect);
            e.Graphics.ExcludeClip(headerFillRect);

            // Draw the footer
            Rectangle footerRect = rect;
            // Footer is the bottom 30 pixels of the inner rectangle.
            footerRect.Height = FOOTER_HEIGHT;
            footerRect.Y = (rect.Bottom - footerRect.Height);

            if (footerRect.IntersectsWith(e.ClipRectangle))
			{
                Rectangle gradientRect = footerRect;
                // The gradient rectangle reaches one pixel above the footer, so the light colour
                // starts just outside the filled area.
                gradientRect.Y -= 1;
                gradientRect.Height += 1;
                using (Brush brush = new LinearGradientBrush(gradientRect, LIGHT_BLUE_COLOR, DARK_BLUE_COLOR, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, footerRect);
                }

                DrawFooterText(e.Graphics, this.Footer, footerRect, ContentAlignment.MiddleCenter);


                // Button rectangles are in Bounds coordinates, so each is shifted by Location into
                // window coordinates and clipped to the footer before drawing, then excluded from
                // the clip.
                if (HelpButtonVisible)
                {
                    Rectangle bounds = GetHelpButtonRectangle();
                    bounds.Offset(-this.Location.X, -this.Location.Y);

                    using (Bitmap image = Resources.Otaznik)
                    {
                        bounds.Intersect(footerRect);
                        if (bounds.IntersectsWith(e.ClipRectangle))
                        {
                            DrawImage(e.Graphics, image, bounds);
                        }
                        e.Graphics.ExcludeClip(bounds);
                    }
                }


				if (SettingsButtonVisible)
				{
					Rectangle bounds = GetSettingsButtonRectangle();
					bounds.Offset(-this.Location.X, -this.Location.Y);

					using (Bitmap image = Resources.Settings)
					{
                        bounds.Intersect(footerRect);
                        if (bounds.IntersectsWith(e.ClipRectangle))
						{
                            DrawImage(e.Graphics, image, bounds);
						}
						e.Graphics.ExcludeClip(bounds);
					}
				}
			}

			// Draw the interior
			e.Graphics.ExcludeClip(footerRect);
			// Once the footer is excluded, what is left of the clip inside rect is filled white;
			// an empty clip skips the fill.
			if (!e.Graphics.IsClipEmpty)
			{
				using (Brush brush = new SolidBrush(Color.White))
				{
					e.Graphics.FillRectangle(brush, rect);
				}
			}
		}

		/// <summary>
		/// TileFlipXY makes stretched drawing sample mirrored pixels beyond the image edges instead
		/// of blending the edges with empty space.
		/// </summary>
		private void DrawImage(Graphics g, Image image, Rectangle destRect)
		{
			using (ImageAttributes imgAttributes = new ImageAttributes())
			{
				imgAttributes.SetWrapMode(WrapMode.TileFlipXY);
				g.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttributes);
			}
		}

		/// <summary>
		/// Maps ContentAlignment to a horizontal and a vertical StringAlignment; the Top row and
		/// Left column keep Near. MiddleCenter, as passed from OnNcPaint, gives Center for both.
		/// </summary>
		private void DrawFooterText(Graphics g, String text, Rectangle destRect, ContentAlignment textAlign)
		{
			StringAlignment align = StringAlignment.Near;
			StringAlignment lineAlign = StringAlignment.Near;

			switch (textAlign)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					lineAlign = StringAlignment.Center;
					break;

				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					lineAlign = StringAlignment.Far;
					break;
			}

			switch (textAlign)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					align = StringAlignment.Center;
					break;

				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					align = StringAlignment.Far;
					break;
			}

			TextRenderingHint textHint = g.TextRenderingHint;
			try
			{
				g.TextRenderingHint = TextRenderingHint.AntiAlias;

				using (StringFormat format = new StringFormat())
				{
					format.Alignment = align;
					format.LineAlignment = lineAlign;
					// NoWrap keeps the footer text on one line inside the 30-pixel band.
					format.FormatFlags = StringFormatFlags.NoWrap;

					using (Font font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold))
					{
						using (Brush brush = new SolidBrush(Color.White))
						{
							g.DrawString(text, font, brush, destRect, format);
						}
					} // font
				} // format
			}
			finally
			{
				// Restored in finally so the caller's Graphics keeps its hint even if drawing
				// throws.
				g.TextRenderingHint = textHint;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

        #region Visual Studio Generated Code

		private void InitializeComponent()
		{
            this.pnlContainer = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // pnlContainer
            // 
            this.pnlContainer.Location = new System.Drawing.Point(2, 1);
            this.pnlContainer.Margin = new System.Windows.Forms.Padding(2);
            this.pnlContainer.Name = "pnlContainer";
            this.pnlContainer.Size = new System.Drawing.Size(94, 19);
            this.pnlContainer.TabIndex = 0;
            // 
            // GraphicBaseFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(900, 528);
            this.Controls.Add(this.pnlContainer);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "GraphicBaseFrm";
            this.Text = "eNeschopenka";
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Designer-created panel placed at (2,1); protected so derived forms can use it.
        /// </summary>
        protected System.Windows.Forms.Panel pnlContainer;
    }
}
