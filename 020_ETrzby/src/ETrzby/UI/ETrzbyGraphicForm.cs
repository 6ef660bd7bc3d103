/*
 * Draws a borderless dialog's whole non-client area itself, and makes parts of it clickable.
 * OnNcPaint paints the frame, the header images, the caption, the trial notice and the gradient
 * footer. It removes each painted part from the clip, and the last step fills whatever clip is
 * left with BackColor. While painting, it stores where the order link landed. NcHitTest and
 * PointIsWithinDemoHyperlink use that rectangle and the close-button area to sort pointer
 * positions. The mouse overrides then consume presses on those spots and act on release by closing
 * or opening the order URL. GetClientRectangle keeps the client area inside the header, footer and
 * side margins that the painting reserves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

using VALVIVEX.Tools.UI.Common;

namespace ETrzby.UI
{
	/// <summary>
	/// Describes the form with eTrzby header & footer.
	/// </summary>
	internal class ETrzbyGraphicForm : ETrzbyNcPaintForm
	{
		/// <summary>
		/// Width of the one-pixel frame. It is painted in OnNcPaint and subtracted again in
		/// GetClientRectangle, NcHitTest and GetCloseButtonRectangle.
		/// </summary>
		private static readonly int BORDER_SIZE = 1;
		/// <summary>
		/// Size of the close-button hit area, measured from the top-right corner of the window.
		/// </summary>
		private static readonly Size CLOSE_BUTTON_SIZE = new Size(50, 40);

		private static readonly Color DARK_BLUE_COLOR = Color.FromArgb(7, 124, 192);

		private static readonly Color LIGHT_BLUE_COLOR = Color.FromArgb(223, 236, 251);

		private static readonly Color DEFAULT_BACK_COLOR = Color.White;

		/// <summary>
		/// Pixel margins that GetClientRectangle keeps free around the client area. HEADER_HEIGHT
		/// and FOOTER_HEIGHT also set the height of the painted header and footer bands.
		/// </summary>
		private const int LEFT_SPACE = 16;
		private const int RIGHT_SPACE = 16;
		private const int HEADER_HEIGHT = 70;
		private const int TOP_SPACE = 8;
		private const int BOTTOM_SPACE = 8;
		private const int FOOTER_HEIGHT = 30;
		private const int FOOTER_RIGHT_PADDING = 12;
		private const int DEMO_WARNING_HEIGHT = 12;
		private const int DEMO_HYPERLINK_HEIGHT = 12;
		private const string DEMO_WARNING_HYPERLINK_SEPARATOR = " |";

		/// <summary>
		/// Shared X offset for the caption text and the trial notice, so both start in the same
		/// column.
		/// </summary>
		private const int CAPTION_LEFT = 300;

		private static readonly Point DEMO_WARNING_LOCATION = new Point(CAPTION_LEFT, 50);

		private const int CAPTION_HEIGHT = 15;

		private const Int32 WS_MAXIMIZEBOX = 65536;        // $10000
		private const Int32 WS_MINIMIZEBOX = 131072;       // $20000
		private const Int32 WS_THICKFRAME = 262144;        // $40000
		private const Int32 WS_SIZEBOX = WS_THICKFRAME;    // $40000
		private const Int32 WS_SYSMENU = 524288;           // $80000
		private const Int32 WS_BORDER = 8388608;           // $800000

		/// <summary>
		/// Where the order link was last drawn, in window coordinates (origin at the window's
		/// top-left). It stays empty until a paint draws the link, and while empty it matches no
		/// point.
		/// </summary>
		private Rectangle _demoHyperlinkRectangle;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Creates new instance of ETrzbyGraphicForm.
		/// </summary>
		public ETrzbyGraphicForm()
		{
			InitializeComponent();
			// Also the colour that the final fill in OnNcPaint uses for the margins around the
			// client area.
			BackColor = DEFAULT_BACK_COLOR;
		}

		/// <summary>
		/// Handles CreateParams event.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Clears the maximize-box bit from the window style, so the window gets no
				// maximize capability.
				cp.Style &= ~WS_MAXIMIZEBOX;
				return cp;
			}
		}

		/// <summary>
		/// Handles OnNCMouseDown event.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnNcMouseDown(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseDown(e);
			// The press is only consumed here. The actual action happens on release in
			// OnNcMouseUp, so a press alone neither closes the window nor opens the link.
			if (!e.Handled && e.Button == MouseButtons.Left)
			{
				if (e.HitTest == FormHitTest.CloseButton)
				{
					e.Handled = true;
				}
				else if (PointIsWithinDemoHyperlink(e.Location))
				{
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Handles OnNCMouseUp event.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnNcMouseUp(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseUp(e);
			if (!e.Handled && e.Button == MouseButtons.Left)
			{
				if (e.HitTest == FormHitTest.CloseButton)
				{
					e.Handled = true;
					// Only a release that NcHitTest places on the close button closes the form.
					Close();
				}
				else if (PointIsWithinDemoHyperlink(e.Location))
				{
					e.Handled = true;
					PerformDemoUrlClick();
				}
			}
		}

		/// <summary>
		/// Handles OnNCMouseMove event.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnNcMouseMove(VALVIVEX.Tools.UI.Common.NcMouseEventArgs e)
		{
			base.OnNcMouseMove(e);
			// Shows a hand cursor over both clickable header spots, so they look like links.
			if (e.HitTest == FormHitTest.CloseButton || PointIsWithinDemoHyperlink(e.Location))
			{
				Cursor.Current = Cursors.Hand;
			}
		}

		/// <summary>
		/// Handles OnNCMouseLeave event.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnNcMouseLeave(HandledEventArgs e)
		{
			base.OnNcMouseLeave(e);
		}

		private void PerformDemoUrlClick()
		{
			// Shows a wait cursor while the shell starts the URL. If Process.Start throws, the
			// error is reported through ShowError, and the cursor is reset in both cases.
			Cursor.Current = Cursors.WaitCursor;
			try {
				// With .NET Framework defaults, Process.Start on a URL goes through the shell,
				// which opens it in the default browser.
				System.Diagnostics.Process.Start(ModuleSettings.TrialOrderUrl);
			} catch (System.Exception ex) {
				ShowError(ex);
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Performs calculation of client space.
		/// </summary>
		/// <param name="bounds">Bounding rectangle.</param>
		/// <returns>Rectangle of client space.</returns>
		protected override Rectangle GetClientRectangle(Rectangle bounds)
		{
			// Worked example for bounds (0,0,1000,600): the frame gives (1,1,998,598), the side
			// margins give X 17 and width 966, the header and top space give Y 79 and height 520,
			// and bottom space plus footer leave height 482.
			checked {
				// deflate by border size
				bounds.Inflate(-BORDER_SIZE, -BORDER_SIZE);
			}
			// left space
			bounds.X += LEFT_SPACE;
			// Only the width shrinks for the right margin; the X offset is already done.
			bounds.Width -= LEFT_SPACE;
			// right space
			bounds.Width -= RIGHT_SPACE;
			// header
			bounds.Y += HEADER_HEIGHT;
			bounds.Height -= HEADER_HEIGHT;
			// top space
			bounds.Y += TOP_SPACE;
			bounds.Height -= TOP_SPACE;
			// bottom space
			bounds.Height -= BOTTOM_SPACE;
			// footer
			bounds.Height -= FOOTER_HEIGHT;
			return bounds;
		}

		internal override VALVIVEX.Tools.UI.Common.FormHitTest NcHitTest(Point point)
		{
			// Any point the base reports as client area but that lies above the bottom of the
			// header is promoted to Caption, so the header band drags the window.
			VALVIVEX.Tools.UI.Common.FormHitTest hit = base.NcHitTest(point);
			if (hit == FormHitTest.Client) {
				checked {
					if (point.Y < (Bounds.Y + HEADER_HEIGHT + BORDER_SIZE)) {
						hit = FormHitTest.Caption;
					}
				}
			}
			// The close button sits inside the caption band. It is tested only after the promotion
			// above, so clicks in the header can still reach it.
			if (hit == FormHitTest.Caption) {
				if (GetCloseButtonRectangle().Contains(point)) {
					hit = FormHitTest.CloseButton;
				}
			}
			return hit;
		}

		private Rectangle GetCloseButtonRectangle()
		{
			// Worked example for a window at X 100 with width 900: the hit area starts at 100 +
			// 900 - 50 - 1 = 949, one pixel below the top, and is 50 by 40.
			Rectangle rect = Bounds;
			checked {
				rect.X += rect.Width - CLOSE_BUTTON_SIZE.Width - BORDER_SIZE;
				rect.Y += BORDER_SIZE;
			}
			rect.Size = CLOSE_BUTTON_SIZE;
			return rect;
		}

		private bool PointIsWithinDemoHyperlink(Point ptScreen)
		{
			// Copies the stored rectangle and shifts it by the form's Location, moving it from
			// window coordinates into the screen coordinates of the incoming point.
			Rectangle demoHyperlinkRectangle = _demoHyperlinkRectangle;
			demoHyperlinkRectangle.Offset(Location);
			return demoHyperlinkRectangle.Contains(ptScreen);
		}

		/// <summary>
		/// Handles OnNcPaint event.
		/// </summary>
		/// <param name="e">Event parameter.</param>
		protected override void OnNcPaint(PaintEventArgs e)
		{
			// first transform the bounds to client space
			Rectangle bounds = Bounds;
			checked {
				// Moves the bounds so the window's top-left becomes (0,0), which is the coordinate
				// space the paint Graphics uses.
				bounds.Offset(0 - Location.X, 0 - Location.Y);
			}
			// is repaint necessary?
			if (!bounds.IntersectsWith(e.ClipRectangle))
			{
				return; // nothing to draw
			}
			// draw original border
			if (BORDER_SIZE > 0)
			{
				// The frame is black while the non-client area is active and gray otherwise. Each
				// strip is removed from the clip so later fills cannot paint over it.
				using (Brush blackBrush = new SolidBrush(IsNcActive ? Color.Black : Color.Gray))
				{
					checked {
						Rectangle r = new Rectangle(bounds.X, bounds.Y, bounds.Width, BORDER_SIZE);
						e.Graphics.FillRectangle(blackBrush, r);
						e.Graphics.ExcludeClip(r);
						r = new Rectangle(bounds.Right - BORDER_SIZE, bounds.Y, BORDER_SIZE, bounds.Height);
						e.Graphics.FillRectangle(blackBrush, r);
						e.Graphics.ExcludeClip(r);
						r = new Rectangle(bounds.X, bounds.Bottom - BORDER_SIZE, bounds.Width, BORDER_SIZE);
						e.Graphics.FillRectangle(blackBrush, r);
						e.Graphics.ExcludeClip(r);
						r = new Rectangle(bounds.X, bounds.Y, BORDER_SIZE, bounds.Height);
						e.Graphics.FillRectangle(blackBrush, r);
						e.Graphics.ExcludeClip(r);
					}
				}
				// compute rectangle after border
				checked {
					// Everything drawn afterwards is laid out inside the frame.
					bounds.Inflate(-BORDER_SIZE, -BORDER_SIZE);
				}
			}
			// close button
			Rectangle closeButton;
			using (Bitmap closeImage = Properties.Resources.close)
			{
				// The image is scaled to the header height and keeps its aspect ratio. Example: an
				// 80x70 image gives (int)(70 * 1.1428 + 0.5) = 80 pixels of width.
				float scaleFactor = (float)closeImage.Width / (float)closeImage.Height;
				Size buttonSize = checked(new Size((int)(HEADER_HEIGHT * scaleFactor + 0.5f), HEADER_HEIGHT));
				closeButton = new Rectangle(bounds.Location, buttonSize);
				checked {
					closeButton.X = bounds.Right - closeButton.Width;
				}
				if (closeButton.IntersectsWith(e.ClipRectangle))
				{
					DrawImage(e.Graphics, closeImage, closeButton);
				}
				// Removed from the clip even when it was not redrawn, so the later background fill
				// leaves the button alone.
				e.Graphics.ExcludeClip(closeButton);
			}
			// header image
			Rectangle headerImage;
			using (Bitmap image = Properties.Resources.HeaderColor)
			{
				float scaleFactor = (float)image.Width / (float)image.Height;
				Size imageSize = checked(new Size((int)(HEADER_HEIGHT * scaleFactor + 0.5f), HEADER_HEIGHT));
				headerImage = new Rectangle(bounds.Location, imageSize);
				if (headerImage.IntersectsWith(e.ClipRectangle))
				{
					DrawImage(e.Graphics, image, headerImage);
				}
			}
			// restant of background
			Rectangle backgroundRest = Rectangle.FromLTRB(headerImage.Right, headerImage.Top, closeButton.Left, headerImage.Bottom);
			if (headerImage.Right < closeButton.Left) {
				// Stretches the same header bitmap across the gap, so the header colour runs up to
				// the close button.
				using (Bitmap image = Properties.Resources.HeaderColor)
				{
					if (backgroundRest.IntersectsWith(e.ClipRectangle))
					{
						DrawImage(e.Graphics, image, backgroundRest);
					}
				}
			}
			// eTrzby logo
			using (Bitmap portalLogo = Properties.Resources.eTrzby)
			{
				// The logo is drawn at header height with an integer-scaled width. Example: a
				// 200x70 logo stays 200 wide. Unlike the other parts, it is drawn without a
				// clip-rectangle check.
				Rectangle rectDestLogo = Rectangle.Empty;
				checked {
					rectDestLogo.Location = headerImage.Location;
					rectDestLogo.Height = headerImage.Height;
					rectDestLogo.Width = rectDestLogo.Height * portalLogo.Width / portalLogo.Height;
				}
				DrawImage(e.Graphics, portalLogo, rectDestLogo);
			}
			// caption text
			if (Rectangle.Union(headerImage, backgroundRest).IntersectsWith(e.ClipRectangle)) {
				if (!string.IsNullOrEmpty(Text)) {
					TextRenderingHint hint = e.Graphics.TextRenderingHint;
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					using (Font captionFont = new Font(FontFamily.GenericSansSerif, CAPTION_HEIGHT, FontStyle.Bold, GraphicsUnit.Pixel))
					{
						checked {
							// The caption is drawn at fixed coordinates. Its Y is centred with
							// integer division: (70 - 15) / 2 = 27.
							e.Graphics.DrawString(Text, captionFont, Brushes.White, CAPTION_LEFT, (headerImage.Height - CAPTION_HEIGHT) / 2);
						}
					}
					e.Graphics.TextRenderingHint = hint;
				}
				// demo warning text
				if (ModuleSettings.TrialExpiration.HasValue || !String.IsNullOrWhiteSpace(ModuleSettings.TrialOrderUrl)) {
					string textWarning;
					if (ModuleSettings.TrialExpiration.HasValue) {
						textWarning = String.Format(ETrzby.Properties.Resources.YOU_USE_TRIAL_VERSION_VALID_TO_0, ModuleSettings.TrialExpiration.Value);
					}
					else {
						textWarning = ETrzby.Properties.Resources.YOU_USE_TRIAL_VERSION;
					}
					bool isUrl = !String.IsNullOrWhiteSpace(ModuleSettings.TrialOrderUrl);
					TextRenderingHint hint = e.Graphics.TextRenderingHint;
					e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
					using (Brush demoTextBrush = new SolidBrush(Color.FromArgb(0, 64, 113)))
					{
						checked {
							Point textWarningLocation = DEMO_WARNING_LOCATION;
							using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold, GraphicsUnit.Pixel))
							{
								e.Graphics.DrawString(textWarning, font, demoTextBrush, DEMO_WARNING_LOCATION);
								// The measured width is rounded to the nearest pixel to place the
								// next part. Example: a width of 180.3 moves X from 300 to 480.
								textWarningLocation.X += (int)(e.Graphics.MeasureString(textWarning, font).Width + 0.5F);
								if (isUrl)
								{
									e.Graphics.DrawString(DEMO_WARNING_HYPERLINK_SEPARATOR, font, demoTextBrush, textWarningLocation);
									textWarningLocation.X += (int)(e.Graphics.MeasureString(DEMO_WARNING_HYPERLINK_SEPARATOR, font).Width + 0.5F);
								}
							}
							if (isUrl)
							{
								String textHyperlink = ETrzby.Properties.Resources.MAKE_ORDER;
								using (Font fontHyperlink = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Pixel))
								{
									e.Graphics.DrawString(textHyperlink, fontHyperlink, demoTextBrush, textWarningLocation);
									SizeF textSize = e.Graphics.MeasureString(textHyperlink, fontHyperlink);
									Rectangle rectangle = new Rectangle(textWarningLocation, Size.Ceiling(textSize));
									// The stored link area is clipped at the close button's left
									// edge and never has a negative width, so clicks over the
									// button are not taken as link clicks.
									if (rectangle.Right > closeButton.Left)
									{
										rectangle.Width -= rectangle.Right - closeButton.Left;
									}
									if (rectangle.Width < 0)
									{
										rectangle.Width = 0;
									}
									// This rectangle is only recorded during a paint that draws
									// the link, and hit-testing depends on it.
									_demoHyperlinkRectangle = rectangle;
								}
							}
						}
					}
					e.Graphics.TextRenderingHint = hint;
				}
			}
			// exclude following content
			e.Graphics.ExcludeClip(headerImage);
			e.Graphics.ExcludeClip(backgroundRest);
			// draw footer
			Rectangle footerLocation = bounds;
			footerLocation.Height = FOOTER_HEIGHT;
			checked {
				footerLocation.Y = bounds.Bottom - footerLocation.Height;
			}
			if (footerLocation.IntersectsWith(e.ClipRectangle))
			{
				Rectangle colorFillRectangle = footerLocation;
				checked {
					// Extends the gradient's rectangle one pixel above the filled area, so the
					// gradient's start edge lies outside the pixels that get painted.
					colorFillRectangle.Y--;
					colorFillRectangle.Height++;
				}
				using (LinearGradientBrush backBrush = new LinearGradientBrush(colorFillRectangle, LIGHT_BLUE_COLOR, DARK_BLUE_COLOR, LinearGradientMode.Vertical)) 
				{
					e.Graphics.FillRectangle(backBrush, footerLocation);
				}
				DrawFooterText(e.Graphics, Properties.Resources.WIZZARD_FOOTER_TEXT, footerLocation, ContentAlignment.MiddleCenter);
			}
			// exclude following content
			e.Graphics.ExcludeClip(footerLocation);
			// fill background if necessary
			if (!e.Graphics.IsClipEmpty) {
				using (Brush backBrush = new SolidBrush(BackColor))
				{
					e.Graphics.FillRectangle(backBrush, bounds);
				}
			}
		}

		/// <summary>
		/// Draws the image according to destRect.
		/// </summary>
		/// <param name="g">Graphics.</param>
		/// <param name="image">Image to draw.</param>
		/// <param name="destRect">Destination rectangle.</param>
		private void DrawImage(Graphics g, Image image, Rectangle destRect)
		{
			using (ImageAttributes ia = new ImageAttributes())
			{
				// TileFlipXY makes GDI+ sample mirrored pixels at the image edges while scaling,
				// instead of blending in transparent pixels.
				ia.SetWrapMode(WrapMode.TileFlipXY);
				g.DrawImage(
					image,
					destRect,
					0,
					0,
					image.Width,
					image.Height,
					GraphicsUnit.Pixel,
					ia);
			}
		}

		private void DrawFooterText(Graphics g, string text, Rectangle destRect, ContentAlignment textAlign)
		{
			// horizontal alignment just simplifies StringAlignment values
			StringAlignment horzAlign = StringAlignment.Near;
			// vertical alignment simplifies StringAlignement as well
			StringAlignment vertAlign = StringAlignment.Near;
			// Turns a ContentAlignment into vertical and horizontal StringAlignment values. The
			// Top rows and Left columns keep Near. For example, MiddleCenter gives Center for
			// both.
			switch (textAlign)
			{
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					vertAlign = StringAlignment.Center;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					vertAlign = StringAlignment.Far;
					break;
			}
			switch (textAlign)
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					horzAlign = StringAlignment.Center;
					break;
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					horzAlign = StringAlignment.Far;
					break;
			}
			TextRenderingHint savedTextRenderingHint = g.TextRenderingHint;
			try
			{
				g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
				using (StringFormat format = new StringFormat())
				{
					format.Alignment = horzAlign;
					format.LineAlignment = vertAlign;
					// NoWrap keeps the footer text on one line, even when it is wider than the
					// footer.
					format.FormatFlags = StringFormatFlags.NoWrap;

					using (Font font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold))
					{
						using (Brush foreBrush = new SolidBrush(Color.White))
						{
							g.DrawString(text, font, foreBrush, destRect, format);
						}
					}
				}
			}
			finally
			{
				// Restores the caller's hint even if drawing throws, so the hint does not leak
				// into later drawing in OnNcPaint.
				g.TextRenderingHint = savedTextRenderingHint;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();
			// 
			// ETrzbyGraphicForm
			// 
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			ClientSize = new Size(900, 528);
			Margin = new Padding(2);
			Name = "ETrzbyGraphicForm";
			Text = "eTrzby";
			ResumeLayout(false);
		}

		#endregion
	}
}
