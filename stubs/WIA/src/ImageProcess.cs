// Stand-in for WIA.ImageProcess (Windows Image Acquisition): the "Convert" filter, which re-encodes an ImageFile in
// the format given by its FormatID property (through System.Drawing).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace WIA
{
    public class ImageProcess
    {
        internal const string ConvertFilterID = "{5F2D3A4D-A9EF-48A8-9C7E-CF4B3F4E1C17}";

        public FilterInfos FilterInfos { get; } = new FilterInfos();
        public Filters Filters { get; } = new Filters();

        public ImageFile Apply(ImageFile source)
        {
            ImageFile result = source;
            for (int i = 1; i <= Filters.Count; i++)
            {
                string format = Convert.ToString(Filters[i].Properties["FormatID"].Value);
                if (string.IsNullOrEmpty(format) || new Guid(format) == new Guid(result.FormatID)) continue;
                using (var image = Image.FromStream(new MemoryStream((byte[])result.FileData.get_BinaryData())))
                using (var bitmap = new Bitmap(image))
                {
                    var output = new MemoryStream();
                    bitmap.Save(output, FindFormat(new Guid(format)));
                    result = new ImageFile(output.ToArray());
                }
            }
            return result;
        }

        private static ImageFormat FindFormat(Guid id)
        {
            foreach (ImageFormat f in new[] { ImageFormat.Jpeg, ImageFormat.Png, ImageFormat.Bmp, ImageFormat.Gif, ImageFormat.Tiff })
                if (f.Guid == id) return f;
            throw new ArgumentException("Unsupported format " + id.ToString("B"));
        }
    }

    public class FilterInfos
    {
        public FilterInfo this[object index]
        {
            get
            {
                if (Convert.ToString(index) != "Convert") throw new ArgumentException("No filter " + index);
                return new FilterInfo();
            }
        }
    }

    public class FilterInfo
    {
        public string FilterID => ImageProcess.ConvertFilterID;
    }

    public class Filters
    {
        private readonly List<Filter> _filters = new List<Filter>();

        public int Count => _filters.Count;

        /// <summary>One-based, as in WIA.</summary>
        public Filter this[int index] => _filters[index - 1];

        public void Add(string filterID, int index = 0)
        {
            if (filterID != ImageProcess.ConvertFilterID) throw new ArgumentException("No filter " + filterID);
            _filters.Add(new Filter());
        }
    }

    public class Filter
    {
        public Properties Properties { get; } = new Properties(new Property(0, "FormatID", null), new Property(1, "Quality", 100));
    }
}
