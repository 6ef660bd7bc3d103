// Stand-in for Microsoft.WindowsAPICodePack.Shell.PropertySystem (Windows shell property system): the dates and the
// type of a file come from the file system; the other properties (System.Author, System.Subject, ...) the shell
// keeps inside the file, here they are kept beside the file's path for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public interface IShellProperty
    {
        string CanonicalName { get; }
        object ValueAsObject { get; }
    }

    public class ShellProperties
    {
        private static readonly Dictionary<string, object> Stored = new Dictionary<string, object>();
        private readonly ShellObject _owner;

        internal ShellProperties(ShellObject owner)
        {
            _owner = owner;
        }

        public IShellProperty GetProperty(string canonicalName)
        {
            return new ShellProperty(_owner.ParsingName, canonicalName);
        }

        public ShellPropertyWriter GetPropertyWriter()
        {
            return new ShellPropertyWriter();
        }

        private static string Key(string parsingName, string canonicalName) => parsingName + "|" + canonicalName;

        private class ShellProperty : IShellProperty
        {
            private readonly string _parsingName;

            public ShellProperty(string parsingName, string canonicalName)
            {
                _parsingName = parsingName;
                CanonicalName = canonicalName;
            }

            public string CanonicalName { get; }

            public object ValueAsObject
            {
                get
                {
                    lock (Stored)
                        if (Stored.TryGetValue(Key(_parsingName, CanonicalName), out object value)) return value;
                    FileSystemInfo info = Directory.Exists(_parsingName) ? (FileSystemInfo)new DirectoryInfo(_parsingName) : new FileInfo(_parsingName);
                    if (!info.Exists) return null;
                    switch (CanonicalName)
                    {
                        case "System.DateCreated": return info.CreationTime;
                        case "System.DateModified": return info.LastWriteTime;
                        case "System.Type":
                            return info is DirectoryInfo ? "File folder" : info.Extension.TrimStart('.').ToUpperInvariant() + " File";
                        default: return null;
                    }
                }
            }

            internal void Write(object value)
            {
                if (CanonicalName == "System.DateModified" && File.Exists(_parsingName))
                    File.SetLastWriteTime(_parsingName, (DateTime)value);
                else
                    lock (Stored) Stored[Key(_parsingName, CanonicalName)] = value;
            }
        }

        public class ShellPropertyWriter : IDisposable
        {
            internal ShellPropertyWriter()
            {
            }

            public void WriteProperty(IShellProperty shellProperty, object value)
            {
                ((ShellProperty)shellProperty).Write(value);
            }

            public void Close()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
