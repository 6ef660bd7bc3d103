// Stand-in for WIA.ImageFile and WIA.Vector (Windows Image Acquisition): a scanned image as file bytes.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WIA
{
    public class ImageFile
    {
        private readonly byte[] _data;

        internal ImageFile(byte[] data)
        {
            _data = data;
            using (var image = Image.FromStream(new MemoryStream(data)))
                FormatID = image.RawFormat.Guid.ToString("B").ToUpperInvariant();
        }

        /// <summary>The format GUID; WIA's format ids are those of GDI+ (wiaFormatJPEG = ImageFormat.Jpeg).</summary>
        public string FormatID { get; }

        public string FileExtension
        {
            get
            {
                Guid id = new Guid(FormatID);
                if (id == ImageFormat.Jpeg.Guid) return "jpg";
                if (id == ImageFormat.Png.Guid) return "png";
                if (id == ImageFormat.Gif.Guid) return "gif";
                if (id == ImageFormat.Tiff.Guid) return "tif";
                return "bmp";
            }
        }

        public Vector FileData => new Vector(_data);

        public void SaveFile(string filename)
        {
            if (File.Exists(filename)) throw new IOException("The file exists: " + filename);
            File.WriteAllBytes(filename, _data);
        }
    }

    public class Vector
    {
        private readonly byte[] _data;

        internal Vector(byte[] data)
        {
            _data = data;
        }

        public object get_BinaryData() => _data.Clone();
    }
}
