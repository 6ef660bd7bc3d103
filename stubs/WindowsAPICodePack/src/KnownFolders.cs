// Stand-in for Microsoft.WindowsAPICodePack.Shell.KnownFolders and IKnownFolder (Windows shell library): the
// Desktop, Computer (the file system root), Network, Favorites and Recent folders of this machine.
using System;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public interface IKnownFolder
    {
        string Path { get; }
    }

    public class FileSystemKnownFolder : ShellFolder, IKnownFolder
    {
        internal FileSystemKnownFolder(string parsingName, string name, string path) : base(parsingName, name)
        {
            Path = path;
        }

        public string Path { get; }

        public override ShellObject Parent => null;
    }

    public static class KnownFolders
    {
        private const string ComputerId = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        private const string NetworkId = "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}";

        public static IKnownFolder Desktop
        {
            get
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                    path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                return new FileSystemKnownFolder(path, "Desktop", path);
            }
        }

        public static IKnownFolder Computer => new FileSystemKnownFolder("/", "Computer", "/");

        public static IKnownFolder Network => new FileSystemKnownFolder(NetworkId, "Network", null);

        public static FileSystemKnownFolder Favorites => Folder(Environment.SpecialFolder.Favorites, "Favorites");

        public static FileSystemKnownFolder Recent => Folder(Environment.SpecialFolder.Recent, "Recent");

        private static FileSystemKnownFolder Folder(Environment.SpecialFolder folder, string name)
        {
            string path = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(path)) path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            return new FileSystemKnownFolder(path, name, path);
        }

        internal static ShellObject FromParsingName(string parsingName)
        {
            switch (parsingName)
            {
                case "/":
                case ComputerId: return (ShellObject)Computer;
                case NetworkId: return (ShellObject)Network;
                default:
                    IKnownFolder desktop = Desktop;
                    return parsingName == desktop.Path ? (ShellObject)desktop : null;
            }
        }
    }
}
