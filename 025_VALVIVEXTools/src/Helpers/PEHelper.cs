using System;
using System.IO;
using System.Reflection;

namespace VALVIVEX.Tools.Helpers
{
    /// <summary>
    /// Reads information from the PE (portable executable) header of a module file.
    /// </summary>
    public static class PEHelper
    {
        private const int PeHeaderOffsetPosition = 0x3C;
        private const int TimeDateStampOffset = 8;

        /// <summary>
        /// Gets the link time (UTC) that the linker wrote into the COFF header of the assembly's file.
        /// </summary>
        public static DateTime GetBuildTimeUtcFromPEHeader(Assembly assembly)
        {
            if (assembly == null) throw new ArgumentNullException(nameof(assembly));
            return GetBuildTimeUtcFromPEHeader(assembly.Location);
        }

        /// <summary>
        /// Gets the link time (UTC) that the linker wrote into the COFF header of the file.
        /// </summary>
        internal static DateTime GetBuildTimeUtcFromPEHeader(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new BinaryReader(stream))
            {
                stream.Position = PeHeaderOffsetPosition;
                int peHeaderOffset = reader.ReadInt32();
                stream.Position = peHeaderOffset;
                if (reader.ReadUInt32() != 0x00004550) // "PE\0\0"
                    throw new BadImageFormatException("The file has no PE header.", filePath);
                stream.Position = peHeaderOffset + TimeDateStampOffset;
                uint secondsSince1970 = reader.ReadUInt32();
                return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(secondsSince1970);
            }
        }
    }
}
