namespace VALVIVEX.Tools.Alcatraz
{
    /// <summary>
    /// The Alcatraz credential store: credentials kept per target on the application server, with the
    /// password encrypted for the user's key pair.
    /// </summary>
    public interface IAlcatrazService
    {
        /// <summary>Targets that have a credential stored for the user and public key.</summary>
        string[] GetTargets(string userId, string publicKey);

        /// <summary>Removes the credential stored for the target.</summary>
        void DeleteCredential(string target);

        /// <summary>The credential stored for the target (password decrypted), or null.</summary>
        ISimpleCredential LoadCredential(string target);

        /// <summary>Stores the credential for the target (password encrypted).</summary>
        void SaveCredential(string target, string loginName, string password);
    }
}
