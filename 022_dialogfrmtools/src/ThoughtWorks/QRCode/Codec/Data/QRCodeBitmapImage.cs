/*
 * Adapts a Bitmap to the QR decoder's image interface, reporting its size and giving each pixel as
 * a packed ARGB integer.
 */
using System.Drawing;

namespace ThoughtWorks.QRCode.Codec.Data
{
	public class QRCodeBitmapImage : QRCodeImage
	{
		private Bitmap image;

		public QRCodeBitmapImage(Bitmap image)
		{
			this.image = image;
		}

		virtual public int Height
		{
			get
			{
				return image.Height;
			}
		}

		virtual public int Width
		{
			get
			{
				return image.Width;
			}
		}

		virtual public int getPixel(int x, int y)
		{
			// The value packs alpha, red, green and blue into one int, so an opaque pixel is
			// negative.
			return image.GetPixel(x, y).ToArgb();
		}
	}
}
