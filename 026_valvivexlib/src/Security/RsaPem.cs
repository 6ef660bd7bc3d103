/*
 * Writes and reads an RSA public key as PEM "PUBLIC KEY" (DER SubjectPublicKeyInfo), which .NET Framework
 * cannot do by itself.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace valvivex.lib.Security
{
    internal static class RsaPem
    {
        static readonly byte[] RsaAlgorithm = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

        public static string WritePublicKey(RSAParameters key)
        {
            byte[] rsaKey = Tlv(0x30, Concat(Integer(key.Modulus), Integer(key.Exponent)));
            byte[] bitString = Tlv(0x03, Concat(new byte[] { 0 }, rsaKey));
            byte[] der = Tlv(0x30, Concat(RsaAlgorithm, bitString));
            var sb = new StringBuilder("-----BEGIN PUBLIC KEY-----\n");
            string base64 = Convert.ToBase64String(der);
            for (int i = 0; i < base64.Length; i += 64)
                sb.Append(base64, i, Math.Min(64, base64.Length - i)).Append('\n');
            return sb.Append("-----END PUBLIC KEY-----\n").ToString();
        }

        public static RSAParameters ReadPublicKey(string pem)
        {
            if (string.IsNullOrWhiteSpace(pem))
                throw new ArgumentNullException("pem");
            var base64 = new StringBuilder();
            foreach (var line in pem.Split('\n'))
            {
                var text = line.Trim();
                if (text.Length > 0 && !text.StartsWith("-----"))
                    base64.Append(text);
            }
            var reader = new BinaryReader(new MemoryStream(Convert.FromBase64String(base64.ToString())));
            Expect(reader, 0x30); ReadLength(reader);
            Expect(reader, 0x30); reader.ReadBytes(ReadLength(reader));
            Expect(reader, 0x03); ReadLength(reader);
            reader.ReadByte();
            Expect(reader, 0x30); ReadLength(reader);
            return new RSAParameters { Modulus = ReadInteger(reader), Exponent = ReadInteger(reader) };
        }

        static byte[] ReadInteger(BinaryReader reader)
        {
            Expect(reader, 0x02);
            byte[] value = reader.ReadBytes(ReadLength(reader));
            int skip = 0;
            while (skip < value.Length - 1 && value[skip] == 0)
                skip++;
            byte[] result = new byte[value.Length - skip];
            Buffer.BlockCopy(value, skip, result, 0, result.Length);
            return result;
        }

        static void Expect(BinaryReader reader, byte tag)
        {
            if (reader.ReadByte() != tag)
                throw new CryptographicException("The public key is not an RSA PUBLIC KEY in PEM form.");
        }

        static int ReadLength(BinaryReader reader)
        {
            int first = reader.ReadByte();
            if (first < 0x80)
                return first;
            int length = 0;
            for (int i = 0; i < (first & 0x7F); i++)
                length = (length << 8) | reader.ReadByte();
            return length;
        }

        static byte[] Integer(byte[] value)
        {
            return Tlv(0x02, (value[0] & 0x80) != 0 ? Concat(new byte[] { 0 }, value) : value);
        }

        static byte[] Tlv(byte tag, byte[] content)
        {
            byte[] length;
            if (content.Length < 0x80)
                length = new[] { (byte)content.Length };
            else if (content.Length <= 0xFF)
                length = new byte[] { 0x81, (byte)content.Length };
            else
                length = new byte[] { 0x82, (byte)(content.Length >> 8), (byte)content.Length };
            return Concat(new[] { tag }, length, content);
        }

        static byte[] Concat(params byte[][] parts)
        {
            var stream = new MemoryStream();
            foreach (var part in parts)
                stream.Write(part, 0, part.Length);
            return stream.ToArray();
        }
    }
}
