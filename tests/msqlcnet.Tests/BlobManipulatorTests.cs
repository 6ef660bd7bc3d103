using System;
using System.Security.Cryptography;
using System.Text;
using DORRILIN;
using Xunit;

namespace msqlcnet.Tests
{
    public class BlobManipulatorTests
    {
        static string Password(byte seed)
        {
            var bytes = new byte[32];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)(seed + i);
            return Convert.ToBase64String(bytes);
        }

        [Fact]
        public void CompressEncryptRoundTrip()
        {
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 5000) + "konec");
            byte[] sealedData = BlobManipulator.CompressAndEncrypt(data, Password(1));
            Assert.True(sealedData.Length < data.Length);
            Assert.Equal(data, BlobManipulator.DecryptAndDecompress(sealedData, Password(1)));
            Assert.Equal(data, BlobManipulator.Decompress(BlobManipulator.Compress(data)));
        }

        [Fact]
        public void WrongKeyFails()
        {
            byte[] sealedData = BlobManipulator.CompressAndEncrypt(Encoding.UTF8.GetBytes("tajné"), Password(1));
            Assert.ThrowsAny<Exception>(() => BlobManipulator.DecryptAndDecompress(sealedData, Password(2)));
            Assert.Throws<ArgumentException>(() => BlobManipulator.Encrypt(new byte[1], Convert.ToBase64String(new byte[16])));
        }
    }
}
