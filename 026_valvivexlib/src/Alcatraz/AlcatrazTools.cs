using System;
using System.Security.Cryptography;
using System.Text;
using valvivex.lib.Security;

namespace valvivex.lib.Alcatraz
{
    /// <summary>
    /// Encrypts a secret with RSA-OAEP for the holder of a PEM public key (Base64 result).
    /// </summary>
    public class AlcatrazTools : IAlcatrazTools2
    {
        public string EncryptText(string publicKey, string text)
        {
            return Encrypt(publicKey, text);
        }

        internal static string Encrypt(string publicKey, string text)
        {
            if (text == null)
                throw new ArgumentNullException("text");
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(RsaPem.ReadPublicKey(publicKey));
                return Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes(text), true));
            }
        }
    }
}
