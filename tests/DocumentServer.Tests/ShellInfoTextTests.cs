using System;
using System.IO;
using Xunit;

namespace DocumentServer.Tests
{
    /// <summary>ShellInfo's text information, whose type name comes from shell32's SHGetFileInfo.</summary>
    public class ShellInfoTextTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ds-text-" + Guid.NewGuid().ToString("N"));

        public ShellInfoTextTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch { }
        }

        [Fact]
        public void GetTextFullInfo_NamesTheFileItsFolderAndTypeFromTheExtension()
        {
            string file = Path.Combine(_dir, "Zapis.TXT");
            File.WriteAllText(file, new string('x', 2000));

            string text = new ShellInfo(file).GetTextFullInfo();

            Assert.StartsWith("Soubor:\tZapis.TXT\r\nMísto:\t" + _dir + "\r\nTyp:\tSoubor TXT\r\nVelikost:\t2 kb\r\n", text);
        }
    }
}
