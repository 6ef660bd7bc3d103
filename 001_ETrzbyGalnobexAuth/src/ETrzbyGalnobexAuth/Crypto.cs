/*
 * Encodes strings with a repeating key using XOR over Windows-1250 bytes, and produces lowercase
 * hex MD5 digests.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace ETrzbyGalnobexAuth
{
	internal static class Crypto
	{
		public static string EncodeXOR(string input, string hash)
		{
			// An empty key returns the input unchanged, which also avoids a modulo by zero in the
			// loop below.
			if (hash.Length == 0)
				return input;

			Encoding cp1250 = Encoding.GetEncoding(1250);

			byte[] byte_input = cp1250.GetBytes(input);
			byte[] key_input = cp1250.GetBytes(hash);
			byte[] result_bytes = new byte[byte_input.Length];

			for (int i = 0; i < byte_input.Length; i++)
			{
				// Each input byte is XORed with the bitwise complement of a key byte, starting one
				// position in. With a three-byte key, input byte 0 uses key byte 1, byte 1 uses
				// key byte 2, and byte 2 uses key byte 0.
				result_bytes[i] = (byte)((byte)byte_input[i] ^ (byte)(~key_input[(i + 1) % key_input.Length]));
			}

			return cp1250.GetString(result_bytes);
		}

		public static string MD5Hash(string input)
		{
			MD5 md5 = MD5.Create();
			byte[] bytesToHash = Encoding.ASCII.GetBytes(input);
			byte[] hash = md5.ComputeHash(bytesToHash);

			StringBuilder sb = new StringBuilder();
			
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2")); // toto generuje velke pismo
			}
			// MD5 yields 16 bytes, so the result is always 32 lowercase hex characters.
			return sb.ToString().ToLower();
		}
	}
}
