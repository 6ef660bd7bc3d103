using System;
using System.Runtime.InteropServices;
using System.Windows.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using valvivex.eNeschopenka.UI.Forms.DetailPodaniView.XAMLConverts;
using System.Windows.Media;

namespace valvivex.eNeschopenka.UI.Forms.XAMLConverts
{
    /// <summary>
    /// Converts a System.Drawing Bitmap into a WPF BitmapSource for image bindings. It locks the
    /// bitmap's pixels as 32-bit ARGB and builds the source from that locked memory. Null or
    /// non-Bitmap input throws ArgumentNullException, and ConvertBack returns "".
    /// </summary>
    [ComVisible(false)]
    class XmlConvertBmpToImage : XmlConvertBase, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Bitmap tBitmap = value as Bitmap ?? throw new ArgumentNullException("bitmap");

            Rectangle rect = new Rectangle(0, 0, tBitmap.Width, tBitmap.Height);
            // Requesting Format32bppArgb makes GDI+ present the pixels in that layout whatever the
            // source format is. In memory those bytes lie in B, G, R, A order, which matches
            // PixelFormats.Bgra32 below.
            BitmapData bitmap_data = tBitmap.LockBits(rect, ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                // Four bytes per pixel; for a 100×50 bitmap this is 100 * 50 * 4 = 20000 bytes.
                var size = (rect.Width * rect.Height) * 4;
                // The pixels are read from Scan0 here, while the bits are still locked.
                return BitmapSource.Create(
                    tBitmap.Width, tBitmap.Height,
                    tBitmap.HorizontalResolution, tBitmap.VerticalResolution,
                    PixelFormats.Bgra32, null,
                    bitmap_data.Scan0, size, bitmap_data.Stride);
            }
            finally
            {
                // The unlock is in finally so the bitmap is released even if BitmapSource.Create
                // throws.
                tBitmap.UnlockBits(bitmap_data);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
