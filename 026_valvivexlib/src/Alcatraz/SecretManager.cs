/*
 * The credential vault's key pair with .NET's own cryptography: RSA 2048; the public key as PEM
 * (SubjectPublicKeyInfo); the private key as Base64 of salt | IV | AES-256-CBC cipher text | HMAC-SHA256,
 * both keys derived from the password with PBKDF2 (SHA-256), so a wrong password is told apart from a
 * damaged key. Blobs are encrypted for the public key with RSA-OAEP and given as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using valvivex.lib.Security;

namespace valvivex.lib.Alcatraz
{
    public class SecretManager : ISecretManager2
    {
        const int Iterations = 100000;

        string password;
        RSAParameters? keyPair;

        public void SetPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                throw new ArgumentNullException("password");
            this.password = password;
        }

        public void GenerateKeyPair()
        {
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                rsa.PersistKeyInCsp = false;
                keyPair = rsa.ExportParameters(true);
            }
        }

        public void SetKeyPair(string publicKey, string encryptedPrivateKey)
        {
            var publicPart = RsaPem.ReadPublicKey(publicKey);
            var privatePart = DecryptPrivateKey(encryptedPrivateKey);
            if (!Equal(publicPart.Modulus, privatePart.Modulus) || !Equal(publicPart.Exponent, privatePart.Exponent))
                throw new AlcatrazException(AlcatrazException.KeyMismatch, "The public key does not belong to the private key.");
            keyPair = privatePart;
        }

        public string GetPublicKey()
        {
            return RsaPem.WritePublicKey(KeyPair);
        }

        public string GetEncryptedPrivateKey()
        {
            RequirePassword();
            byte[] plain = Encoding.UTF8.GetBytes(ToXml(KeyPair));
            byte[] salt = Random(16);
            DeriveKeys(salt, out byte[] aesKey, out byte[] macKey);
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.GenerateIV();
                byte[] cipher;
                using (var encryptor = aes.CreateEncryptor())
                    cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                byte[] body = Concat(salt, aes.IV, cipher);
                using (var hmac = new HMACSHA256(macKey))
                    return Convert.ToBase64String(Concat(body, hmac.ComputeHash(body)));
            }
        }

        public string EncryptText(string text)
        {
            return AlcatrazTools.Encrypt(RsaPem.WritePublicKey(KeyPair), text);
        }

        public string DecryptText(string encryptedText)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(KeyPair);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(encryptedText), true));
            }
        }

        RSAParameters KeyPair
        {
            get
            {
                if (keyPair == null)
                    throw new AlcatrazException(AlcatrazException.NoKeyPair, "No key pair has been generated or set.");
                return keyPair.Value;
            }
        }

        RSAParameters DecryptPrivateKey(string encryptedPrivateKey)
        {
            RequirePassword();
            byte[] data = Convert.FromBase64String(encryptedPrivateKey);
            if (data.Length < 16 + 16 + 16 + 32)
                throw new AlcatrazException(AlcatrazException.KeyMismatch, "The encrypted private key is damaged.");
            byte[] salt = Slice(data, 0, 16);
            DeriveKeys(salt, out byte[] aesKey, out byte[] macKey);
            byte[] body = Slice(data, 0, data.Length - 32);
            using (var hmac = new HMACSHA256(macKey))
            {
                if (!Equal(hmac.ComputeHash(body), Slice(data, data.Length - 32, 32)))
                    throw new AlcatrazException(AlcatrazException.WrongPassword, "The password does not open the private key.");
            }
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.IV = Slice(data, 16, 16);
                using (var decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(body, 32, body.Length - 32);
                    using (var rsa = new RSACryptoServiceProvider())
                    {
                        rsa.PersistKeyInCsp = false;
                        rsa.FromXmlString(Encoding.UTF8.GetString(plain));
                        return rsa.ExportParameters(true);
                    }
                }
            }
        }

        void RequirePassword()
        {
            if (string.IsNullOrEmpty(password))
                throw new AlcatrazException(AlcatrazException.WrongPassword, "No password has been set.");
        }

        void DeriveKeys(byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, salt, Iterations, HashAlgorithmName.SHA256))
            {
                aesKey = kdf.GetBytes(32);
                macKey = kdf.GetBytes(32);
            }
        }

        static string ToXml(RSAParameters parameters)
        {
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.PersistKeyInCsp = false;
                rsa.ImportParameters(parameters);
                return rsa.ToXmlString(true);
            }
        }

        static byte[] Random(int length)
        {
            var bytes = new byte[length];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            return bytes;
        }

        static byte[] Concat(params byte[][] parts)
        {
            int length = 0;
            foreach (var part in parts)
                length += part.Length;
            var result = new byte[length];
            int offset = 0;
            foreach (var part in parts)
            {
                Buffer.BlockCopy(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            return result;
        }

        static byte[] Slice(byte[] data, int offset, int length)
        {
            var result = new byte[length];
            Buffer.BlockCopy(data, offset, result, 0, length);
            return result;
        }

        static bool Equal(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length)
                return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++)
                diff |= a[i] ^ b[i];
            return diff == 0;
        }
    }
}
