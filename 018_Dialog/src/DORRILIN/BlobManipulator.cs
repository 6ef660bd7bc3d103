/*
 * Packs byte arrays and files into compressed, encrypted blobs and unpacks them again. Compression
 * is BZip2 from SharpZipLib and encryption is Rijndael with a 128-bit key, where both key and IV
 * come from one Base64 password string. Going in, data is compressed and then encrypted. Coming
 * out, it is decrypted and then decompressed, so a blob made with one order can only be read back
 * with the reverse order. All members are static and share no state; copyStream is the common
 * helper that drains a readable stream into an array.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.BZip2;

namespace DORRILIN
{
    /// <summary>
    /// Summary description for BlobManipulator.
    /// </summary>
    public class BlobManipulator
    {

        #region high level methods

        /// <summary>
        /// Compresses before encrypting. DecryptAndDecompress must undo the two steps in the
        /// opposite order with the same password.
        /// </summary>
        public static byte[] CompressAndEncrypt(byte[] data, string password)
        {
            byte[] compressedData = Compress(data);

            return Encrypt(compressedData, password);
        }

        /// <summary>
        /// The whole file is read into memory before compressing, so memory use grows with file
        /// size.
        /// </summary>
        public static byte[] LoadCompressAndEncrypt(string fileName, string password)
        {
            byte[] binary = BinaryFromFile(fileName);
            return CompressAndEncrypt(binary, password);
        }


        /// <summary>
        /// Expects a blob produced by CompressAndEncrypt. The password must decode to the same key
        /// and IV that were used to encrypt it.
        /// </summary>
        public static byte[] DecryptAndDecompress(byte[] encryptedAndCompressedData, string password)
        {
            byte[] compressedData = Decrypt(encryptedAndCompressedData, password);

            return Decompress(compressedData);
        }

        public static void DecryptAndDecompressAndSave(byte[] encryptedAndCompressedData, string password, string fileName)
        {
            byte[] binary = DecryptAndDecompress(encryptedAndCompressedData, password);
            BinaryToFile(binary, fileName);
        }

        #endregion



        #region file manipulation

        /// <summary>
        /// File.Create overwrites an existing file of the same name and truncates it.
        /// </summary>
        public static void BinaryToFile(byte[] data, string fileName)
        {
            Stream outputStream = File.Create(fileName);
            outputStream.Write(data, 0, data.Length);
            outputStream.Close();
        }

        /// <summary>
        /// Reads the entire file through copyStream and returns it as one array.
        /// </summary>
        public static byte[] BinaryFromFile(string fileName)
        {
            Stream inputStream;
            byte[] data;

            inputStream = File.OpenRead(fileName);
            data = copyStream(inputStream);
            inputStream.Close();

            return data;
        }


        #endregion



        #region stream methods

        /// <summary>
        /// Reads 4096-byte chunks until Read returns 0. The last pass writes zero bytes, which has
        /// no effect. The source stream is left open for the caller to close.
        /// </summary>
        private static byte[] copyStream(Stream sourceStream)
        {

            byte[] buffer = new byte[0x1000];
            int bytesRead;

            MemoryStream destinationStream = new MemoryStream();
            do
            {

                bytesRead = sourceStream.Read(buffer, 0, buffer.Length);

                destinationStream.Write(buffer, 0, bytesRead);


            } while (bytesRead > 0);

            // MemoryStream.ToArray still returns the buffered bytes after Close, so the order of
            // these two lines works.
            destinationStream.Close();

            return destinationStream.ToArray();
        }


        #endregion


        #region key handling

        /// <summary>
        /// The Base64 password must decode to exactly 32 bytes: bytes 0–15 become the key and bytes
        /// 16–31 the IV. A 44-character Base64 string ending in one '=' decodes to 32 bytes. Text
        /// that is not valid Base64 makes Convert.FromBase64String throw before the length check
        /// runs.
        /// </summary>
        private static void parsePassword(string password, out byte[] key, out byte[] IV)
        {
            key = new byte[16];
            IV = new byte[16];

            byte[] passwordData = Convert.FromBase64String(password);

            if (passwordData.Length != key.Length + IV.Length)
            {
                // Any other decoded length, such as 16 or 48 bytes, is rejected here.
                throw new ArgumentException("Heslo nemá požadovanou délku");
            }

            Array.Copy(passwordData, 0, key, 0, key.Length);
            Array.Copy(passwordData, key.Length, IV, 0, IV.Length);

        }

        #endregion


        #region compress/decompress

        /// <summary>
        /// The decompressor pulls from the in-memory compressed bytes while copyStream drains it,
        /// so the output size is known only after the copy.
        /// </summary>
        public static byte[] Decompress(byte[] compressedData)
        {
            MemoryStream uncompressedMem = new MemoryStream(compressedData);
            BZip2InputStream unzipper = new BZip2InputStream(uncompressedMem);


            return copyStream(unzipper);

        }

        /// <summary>
        /// Closing the BZip2 stream writes its final block and also closes compressedMem. ToArray
        /// still works on a closed MemoryStream, and without the Close the output would be cut
        /// short.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {

            MemoryStream compressedMem = new MemoryStream();
            BZip2OutputStream zipper = new BZip2OutputStream(compressedMem);
            zipper.Write(data, 0, data.Length);
            zipper.Close();

            return compressedMem.ToArray();
        }

        #endregion

        #region encryption / decryption

        /// <summary>
        /// Decryption streams through a read-mode CryptoStream. Because RijndaelManaged defaults to
        /// CBC with PKCS7 padding, the padding is stripped as the last block is read.
        /// </summary>
        public static byte[] Decrypt(byte[] encryptedData, string password)
        {

            MemoryStream encryptedMem = new MemoryStream(encryptedData);
            RijndaelManaged rijndael = new RijndaelManaged();
            byte[] key, IV;

            // A 128-bit key size matches the 16-byte key that parsePassword produces.
            rijndael.KeySize = 128;
            parsePassword(password, out key, out IV);
            ICryptoTransform decryptor = rijndael.CreateDecryptor(key, IV);
            CryptoStream decryptedMem = new CryptoStream(encryptedMem, decryptor, CryptoStreamMode.Read);

            return copyStream(decryptedMem);

        }


        /// <summary>
        /// FlushFinalBlock pads and writes the last block. With the default PKCS7 padding, 20 input
        /// bytes give 32 output bytes and 32 give 48. Leaving it out would drop the final block.
        /// </summary>
        public static byte[] Encrypt(byte[] data, string password)
        {

            MemoryStream encryptedMem = new MemoryStream();
            RijndaelManaged rijndael = new RijndaelManaged();
            byte[] key;
            byte[] IV;
            rijndael.KeySize = 128;
            parsePassword(password, out key, out IV);
            ICryptoTransform encryptor = rijndael.CreateEncryptor(key, IV);
            // decryptedMem is the write-mode encrypting stream; its ciphertext lands in
            // encryptedMem.
            CryptoStream decryptedMem = new CryptoStream(encryptedMem, encryptor, CryptoStreamMode.Write);
            decryptedMem.Write(data, 0, data.Length);
            decryptedMem.FlushFinalBlock();

            return encryptedMem.ToArray();
        }

        #endregion


    }
}
