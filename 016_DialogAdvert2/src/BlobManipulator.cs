using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using System.Security.Cryptography;

namespace Dialog.Advert2 {
	/// <summary>
	/// Používá šifrovací a kompresní algoritmy v .net a jako popis algoritmu použité knihovny SharpZipLib
	/// </summary>
	/// <remarks>
	/// <code>
	/// byte[] binData = LoadCompressAndEncrypt ("C:\\Advert\\def_Dialog.xml", "PLACEHOLDER_BASE64_KEY");
	/// DecryptAndDecompressAndSave (binData, "PLACEHOLDER_BASE64_KEY", "C:\\Advert\\def_Dialogx.xml");
	/// </code>
	/// </remarks>
	public class BlobManipulator {
		/// <summary>
		/// Vrací obsah souboru v poli bajtů
		/// </summary>
		/// <param name="fileName">celý název souboru s cestou</param>
		/// <returns>bajty</returns>
		public static byte[] BinaryFromFile (string fileName) {
			using (FileStream fs = File.OpenRead (fileName)) {
				return copyStream (fs);
			}
		}

		/// <summary>
		/// Uloží pole bajtů do souboru
		/// </summary>
		/// <param name="data">data</param>
		/// <param name="fileName">celý název souboru s cestou</param>
		public static void BinaryToFile (byte[] data, string fileName) {
			using (FileStream fs = File.Create (fileName)) {
				fs.Write (data, 0, data.Length);
			}
		}

		/// <summary>
		/// Slouží ke kompresi dat
		/// </summary>
		/// <param name="data">data ke kompresi</param>
		/// <returns>zkomprimovaná data</returns>
		public static byte[] Compress (byte[] data) {
			using (MemoryStream destFile = new MemoryStream ()) {
				using (BZip2OutputStream compOut = new BZip2OutputStream (destFile)) {
					compOut.Write (data, 0, data.Length);
				}
				return destFile.ToArray ();
			}
		}

		/// <summary>
		/// Manipuluje pole bytů (komprimuje a šifruje)
		/// </summary>
		/// <param name="data">Data pro komptimaci</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <returns>zakomprimovaná a zeašifrová data</returns>
		public static byte[] CompressAndEncrypt (byte[] data, string password) {
			return Encrypt (Compress (data), password);
		}

		/// <summary>
		/// Slouží k dekomprimaci dat
		/// </summary>
		/// <param name="compressedData">Data před dekomprimací</param>
		/// <returns>data dekomprimovaná</returns>
		public static byte[] Decompress (byte[] compressedData) {
			using (MemoryStream sourceFile = new MemoryStream (compressedData)) {
				using (BZip2InputStream sinkFile = new BZip2InputStream (sourceFile)) {
					return copyStream (sinkFile);
				}
			}
		}

		/// <summary>
		/// Slouží k dešifrování dat
		/// </summary>
		/// <param name="encryptedData">data zašifrovaná</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <returns>data odšifrovaná</returns>
		public static byte[] Decrypt (byte[] encryptedData, string password) {
			using (RijndaelManaged RMCrypto = new RijndaelManaged ()) {
				RMCrypto.KeySize = 128;
				byte[] key, IV;
				parsePassword (password, out key, out IV);
				using (ICryptoTransform decryptor = RMCrypto.CreateDecryptor (key, IV)) {
					using (MemoryStream encryptedStream = new MemoryStream (encryptedData)) {
						using (CryptoStream stream = new CryptoStream (encryptedStream, decryptor, CryptoStreamMode.Read)) {
							return copyStream (stream);
						}
					}
				}
			}
		}
		/// <summary>
		/// dešifrování a dekomprimace dat
		/// </summary>
		/// <param name="encryptedAndCompressedData">Zakomprimovaná a zašifrovaná data</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <returns>odšifrovaná a okomprimovaná data</returns>
		public static byte[] DecryptAndDecompress (byte[] encryptedAndCompressedData, string password) {
			return Decompress (Decrypt (encryptedAndCompressedData, password));
		}

		/// <summary>
		/// dešifrování, dekomprimace a zapsání do souboru
		/// </summary>
		/// <param name="encryptedAndCompressedData">data</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <param name="fileName">název souboru pelčí na tento blok</param>
		/// <see cref="Decompress (byte[])">Decompress (byte[] compressedData)</see>
		/// <see cref="Decrypt (byte[], string)">Decrypt(byte[] encryptedData, string password)</see>
		/// <see cref="DecryptAndDecompress (byte[], string)">DecryptAndDecompress (byte[] encryptedAndCompressedData, string password)</see>
		/// <see cref="CompressAndEncrypt (byte[], string)">CompressAndEncrypt (byte[] data, string password)</see> <seealso cref="BinaryToFile (byte[], string)"/>
		public static void DecryptAndDecompressAndSave (byte[] encryptedAndCompressedData,string password, string fileName) {
			BinaryToFile(DecryptAndDecompress(encryptedAndCompressedData, password), fileName);
		}

		/// <summary>
		/// šifrování dat
		/// </summary>
		/// <param name="data">Data šifrovaná</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <see cref="Compress (byte[])">Compress (byte[] data)</see>
		public static byte[] Encrypt (byte[] data, string password) {
			using (MemoryStream encryptStream = new MemoryStream ()) {
				using (RijndaelManaged rmCrypto = new RijndaelManaged ()) {
					rmCrypto.KeySize = 128;
					byte[] key, IV;
					parsePassword (password, out key, out IV);
					using (ICryptoTransform encryptor = rmCrypto.CreateEncryptor (key, IV)) {
						using (CryptoStream cs = new CryptoStream (encryptStream, encryptor, CryptoStreamMode.Write)) {
							cs.Write (data, 0, data.Length);
							cs.FlushFinalBlock ();
						}
					}
				}
				return encryptStream.ToArray ();
			}
		}

		/// <summary>
		/// v soubor zpracuje načtená data kopmrimuje a šifruje
		/// </summary>
		/// <param name="fileName">Název vstupního souboru</param>
		/// <param name="password">heslo pro generování klíče</param>
		/// <returns>binární data pro uročení do zvláštního ukládiště</returns>
		public static byte[] LoadCompressAndEncrypt (string fileName, string password) {
			return CompressAndEncrypt (BinaryFromFile (fileName), password);
		}

		private static byte[] copyStream (Stream sourceStream) {
			byte[] tmp = new byte[4096];
			int read;
			using (MemoryStream resultStream = new MemoryStream ()) {
				do {
					read = sourceStream.Read (tmp, 0, tmp.Length);
					resultStream.Write (tmp, 0, read);
				} while (read > 0);
				resultStream.Close();
				return resultStream.ToArray ();
			}
		}

		private static void parsePassword (string password, out byte[] key, out byte[] IV) {
			key=new byte[16];
			IV=new byte[16];
			byte[] passByte = Convert.FromBase64String (password);
			if (passByte.Length!=key.Length+IV.Length) {
				throw new ArgumentException ("Heslo nemá požadovanou délku");
			}
			Array.Copy (passByte, 0, key, 0, key.Length);
			Array.Copy (passByte, key.Length, IV, 0, IV.Length);
		}
	}
}
