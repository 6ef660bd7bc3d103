namespace valvivex.lib.Alcatraz
{
    /// <summary>
    /// Encrypts a secret for the holder of a public key.
    /// </summary>
    public interface IAlcatrazTools2
    {
        string EncryptText(string publicKey, string text);
    }
}
