namespace valvivex.lib.Alcatraz
{
    /// <summary>
    /// Holds the user's key pair for the credential vault, the private key kept encrypted under the user's password.
    /// </summary>
    public interface ISecretManager2
    {
        void SetPassword(string password);

        void GenerateKeyPair();

        void SetKeyPair(string publicKey, string encryptedPrivateKey);

        string GetPublicKey();

        string GetEncryptedPrivateKey();

        string EncryptText(string text);

        string DecryptText(string encryptedText);
    }
}
