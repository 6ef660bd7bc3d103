// Stand-in for Microsoft.WindowsAPICodePack.Shell.ShellObject, ShellFile and ShellFolder (Windows shell library):
// a file or folder of the file system, or a known folder, by its parsing name (the path).
using System;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public abstract class ShellObject : IDisposable
    {
        internal ShellObject(string parsingName, string name)
        {
            ParsingName = parsingName;
            Name = name;
        }

        public string ParsingName { get; }
        public string Name { get; }

        public virtual ShellObject Parent
        {
            get
            {
                string parent = Path.GetDirectoryName(ParsingName);
                return string.IsNullOrEmpty(parent) ? null : FromParsingName(parent);
            }
        }

        public ShellProperties Properties => new ShellProperties(this);

        public ShellThumbnail Thumbnail { get; } = new ShellThumbnail();

        public static ShellObject FromParsingName(string parsingName)
        {
            ShellObject known = KnownFolders.FromParsingName(parsingName);
            if (known != null) return known;
            string path = Path.GetFullPath(parsingName);
            if (Directory.Exists(path)) return new ShellFolder(path, NameOf(path));
            if (File.Exists(path)) return new ShellFile(path);
            throw new ArgumentException("The file or folder does not exist: " + parsingName, nameof(parsingName));
        }

        public virtual string GetDisplayName(DisplayNameType displayNameType)
        {
            return displayNameType == DisplayNameType.FileSystemPath || displayNameType == DisplayNameType.DesktopAbsoluteParsing
                ? ParsingName : Name;
        }

        internal static string NameOf(string path)
        {
            string name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar));
            return string.IsNullOrEmpty(name) ? path : name;
        }

        public void Dispose()
        {
        }
    }

    public class ShellFile : ShellObject
    {
        internal ShellFile(string path) : base(path, Path.GetFileName(path))
        {
            Thumbnail.Path = path;
        }
    }

    public class ShellFolder : ShellObject
    {
        internal ShellFolder(string path, string name) : base(path, name)
        {
        }
    }

    public enum DisplayNameType
    {
        Default = 0,
        RelativeToParent = 1,
        RelativeToParentAddressBar = 2,
        RelativeToDesktop = 3,
        RelativeToParentEditing = 4,
        FileSystemPath = 5,
        Url = 6,
        RelativeToDesktopAddressBar = 7,
        DesktopAbsoluteParsing = 8
    }
}
