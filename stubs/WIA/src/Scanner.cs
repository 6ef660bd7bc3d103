// Stand-in for the Windows Image Acquisition (WIA) device layer: the one scanner this machine has is made of image
// files named by the environment variable WIA_SCANNER. A single image file is a flatbed that yields that image on every
// scan; a folder is an automatic document feeder holding one page per image file (in name order), each scan takes the
// next page. Without WIA_SCANNER (or when it names nothing) no scanner is present.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WIA
{
    internal static class Scanner
    {
        internal const int NoDeviceAvailable = unchecked((int)0x80210015);
        internal const int PaperEmpty = unchecked((int)0x80210003);
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };
        private static Queue<string> _feeder;
        private static string _source;

        internal static string Source
        {
            get
            {
                string source = Environment.GetEnvironmentVariable("WIA_SCANNER");
                if (string.IsNullOrEmpty(source) || !(File.Exists(source) || Directory.Exists(source))) return null;
                return Path.GetFullPath(source);
            }
        }

        internal static bool IsPresent => Source != null;

        internal static bool HasFeeder => Source != null && Directory.Exists(Source);

        /// <summary>Pages left in the feeder (loaded when the scanner is first used or the source changes).</summary>
        internal static Queue<string> Feeder
        {
            get
            {
                string source = Source;
                if (_feeder == null || _source != source)
                {
                    _source = source;
                    _feeder = new Queue<string>(source != null && Directory.Exists(source)
                        ? Directory.GetFiles(source).Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()))
                            .OrderBy(f => f, StringComparer.Ordinal)
                        : Enumerable.Empty<string>());
                }
                return _feeder;
            }
        }

        internal static Device Open()
        {
            if (!IsPresent) throw new COMException("No WIA device of the selected type is available.", NoDeviceAvailable);
            return new Device();
        }

        /// <summary>Scans one page: the flatbed's image, or the next page of the feeder.</summary>
        internal static ImageFile Acquire()
        {
            string source = Source;
            if (source == null) throw new COMException("The device is offline.", NoDeviceAvailable);
            string file = source;
            if (Directory.Exists(source))
            {
                if (Feeder.Count == 0) throw new COMException("There are no documents in the document feeder.", PaperEmpty);
                file = Feeder.Dequeue();
            }
            return new ImageFile(File.ReadAllBytes(file));
        }
    }
}
