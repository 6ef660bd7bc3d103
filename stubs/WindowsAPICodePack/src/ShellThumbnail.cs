// Stand-in for Microsoft.WindowsAPICodePack.Shell.ShellThumbnail (Windows shell library): thumbnails of image files
// drawn with System.Drawing; other files have no thumbnail (ThumbnailOnly throws, as the shell does), and an icon is
// a blank placeholder.
using System;
using System.Drawing;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        internal string Path { get; set; }

        public ShellThumbnailFormatOption FormatOption { get; set; }
        public bool AllowBiggerSize { get; set; }

        public Bitmap Bitmap => Make(32);
        public Bitmap ExtraLargeBitmap => Make(256);

        private Bitmap Make(int size)
        {
            if (FormatOption != ShellThumbnailFormatOption.IconOnly && Path != null)
            {
                try
                {
                    using (Image image = Image.FromFile(Path))
                    {
                        float scale = Math.Min(1, Math.Min((float)size / image.Width, (float)size / image.Height));
                        return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
                    }
                }
                catch (Exception) when (FormatOption != ShellThumbnailFormatOption.ThumbnailOnly)
                {
                }
                catch (Exception e)
                {
                    throw new InvalidOperationException("No thumbnail for " + Path, e);
                }
            }
            return new Bitmap(size > 32 ? 48 : size, size > 32 ? 48 : size);
        }
    }

    public enum ShellThumbnailFormatOption
    {
        Default = 0,
        ThumbnailOnly = 1,
        IconOnly = 2
    }
}
