using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using Dialog;
using Dialog.Goblin;
using raldezo.NCC;
using raldezo.PCDR;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> The host stream, the configuration files, the customer data answers and the user list. </summary>
    public class HelperTests
    {
        [Fact]
        public void TheHostStreamWritesASliceKeepsTheRestOfTheBufferAndTellsThePosition()
        {
            var ms = new MemoryStream();
            var stream = new StreamAdaptor(new UnmanagedStreamWrapper(ms));
            stream.Write(new byte[] { 1, 2, 3, 4, 5, 6 }, 4, 2);
            Assert.Equal(new byte[] { 5, 6 }, ms.ToArray());
            Assert.Equal(0, stream.Seek(0, SeekOrigin.Begin));
            var buffer = new byte[] { 9, 9, 9, 9 };
            Assert.Equal(2, stream.Read(buffer, 0, 2));
            Assert.Equal(new byte[] { 5, 6, 9, 9 }, buffer);
            Assert.Equal(1, stream.Seek(-1, SeekOrigin.End));
        }

        [Fact]
        public void ConfigurationFilesGiveTheirKeysAsWritten()
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, "[PC DOKTOR]\r\nklic =hodnota\r\nA====B=1\r\n");
                Assert.Equal("hodnota", new IniFile(file).GetValue("PC DOKTOR", "klic"));
                string err = null;
                var tree = new MTree();
                Assert.Equal(1, MTini.GET(ref err, "PC DOKTOR", tree, file));
                Assert.Equal("1", tree.GET("A==B"));
            }
            finally
            {
                File.Delete(file);
            }
            // input data without product codes is copied for the older login's configuration
            Assert.Equal("PCDENT", new InputData(new InputData { AisType = "PCDENT" }).AisType);
        }

        [Fact]
        public void CustomerDataAnswersAreRead()
        {
            Assert.Equal(2, NccFaktory.JsonToXml("[{\"a\":1},{\"a\":2}]").SelectNodes("/result/item").Count);
            Assert.Equal(408, new NccException(new WebException("Platnost operace vypršela.", WebExceptionStatus.Timeout)).ErrorCode);
        }

        class FailingLoginClient : ILoginClient
        {
            public IListResponse List(string filter, int count, int maxDocumentAge) => null;
            public IAisGetInfoByUrlResponse AisGetInfoByUrl(string AisType, string AisUrl) => throw new NotImplementedException();
            public ILoginResponse Autenticate(string userName, string password, string cert) => throw new NotImplementedException();
            public IGetCertResponse GetServerInfo() => throw new NotImplementedException();
            public ILookupResponse Lookup(Guid objectGuid) => throw new NotImplementedException();
        }

        [Fact]
        public void TheUserListSearchesAgainAfterAFailedSearch()
        {
            var states = new BlockingCollection<string>();
            var model = new ListFormModel(new FailingLoginClient(), s => { }, states.Add, lines => { });
            Assert.Equal("Idle", states.Take());
            // a search the server answers with nothing ends in Error; the next key searches again
            foreach (var c in "no")
            {
                model.CharacterKeyPressed(c);
                foreach (var expected in new[] { "Calling", "Error" })
                    Assert.True(states.TryTake(out string state, 30000) && state == expected, expected);
            }
        }
    }
}
