/*
 * Provides a PictureBox that draws one chosen colour of its image as transparent. OnPaint renders
 * the normal picture into an off-screen ARGB bitmap, then draws that bitmap to the screen through
 * a colour remap table; with no image or no colour set it paints normally.
 * ShouldSerializeTransparentColor and ResetTransparentColor follow the designer's naming
 * convention, so the designer writes the colour only when one is set.
 */
#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace VALVIVEX.Tools.UI.CriticalError
{
#pragma warning disable 1591

	internal class PictureBoxWithTransparentColor : PictureBox
	{

		[Category("Behavior")]
		[Description("Allow to select a color of the image, that will be drawn as transparent")]
		public Color TransparentColor { get; set; }

		private bool ShouldSerializeTransparentColor()
		{
			return TransparentColor != Color.Empty && TransparentColor != Color.Transparent;
		}

		private void ResetTransparentColor()
		{
			TransparentColor = Color.Empty;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Image == null || TransparentColor == Color.Empty || TransparentColor == Color.Transparent)
			{
				// it is not necessary to handle custom paint ;-)
				base.OnPaint(e);
				return;
			}

			Rectangle rect = ClientRectangle;

			// Upper-left, upper-right and lower-left corners; DrawImage with three points maps the
			// bitmap onto the whole client rectangle without scaling.
			Point[] destPoints = {
				new Point(rect.X, rect.Y),
				new Point(rect.Right, rect.Y),
				new Point(rect.X, rect.Bottom)
			};

			using (Bitmap pictureBitmap = new Bitmap(rect.Width, rect.Height,
				System.Drawing.Imaging.PixelFormat.Format32bppArgb))
			{

				using (Graphics gTemp = Graphics.FromImage(pictureBitmap))
				{
					using (PaintEventArgs pea = new PaintEventArgs(gTemp, rect))
					{
						base.OnPaint(pea);
					}
				}

				Rectangle imageAttrRectangle = new Rectangle(0, 0, pictureBitmap.Width, pictureBitmap.Height);
				System.Drawing.Imaging.ColorMap map = new System.Drawing.Imaging.ColorMap();
				// Only pixels exactly equal to TransparentColor are remapped, so near shades such
				// as anti-aliased edges stay visible.
				map.OldColor = TransparentColor;
				map.NewColor = Color.Transparent;

				using (System.Drawing.Imaging.ImageAttributes imageAttr = new System.Drawing.Imaging.ImageAttributes())
				{
					imageAttr.SetRemapTable(new System.Drawing.Imaging.ColorMap[] { map });
					e.Graphics.DrawImage(pictureBitmap, destPoints, imageAttrRectangle, GraphicsUnit.Pixel, imageAttr);
				}
			}
		}
	}

#pragma warning restore 1591
}
