/*
 * Wraps ISecretManager2 key-pair operations resolved from a ValvivexContainer. Each static method
 * builds a fresh secret manager from a new container, sets the password first and then generates
 * or loads a key pair, so nothing carries over between calls. The instance methods
 * AlcatrazGenerate and AlcatrazLogin instead keep one manager in _secretManager, created on first
 * use and exposed afterwards through AlcatrazInitialized and SecretManager. Passwords appear in
 * traces only as the MaskedSecret placeholder.
 */
using valvivex.lib.Alcatraz;
using valvivex.lib.Security;
using System;
using System.Diagnostics;

namespace raldezo.Alcatraz
{
    public class SecretManagerAdaptor
    {
        static BooleanSwitch ssIntf = new BooleanSwitch(typeof(SecretManagerAdaptor).Name.ToLowerInvariant(), "Protokoluje rozhrani " + typeof(SecretManagerAdaptor).ToString(), "1");

        private const String MaskedSecret = "***";

        private valvivex.lib.ValvivexContainer container;

        /// <summary>
        /// Set only by initSecretManager; AlcatrazInitialized reports whether it is non-null.
        /// </summary>
        private ISecretManager2 _secretManager;

        public SecretManagerAdaptor() : this(new valvivex.lib.ValvivexContainer())
        { }

        public SecretManagerAdaptor(valvivex.lib.ValvivexContainer valvivexContainer)
        {
            container = valvivexContainer;
        }

        public Boolean AlcatrazInitialized
        {
            get { return _secretManager != null; }
        }

        public ISecretManager2 SecretManager
        {
            get { return _secretManager; }
        }

        /// <summary>
        /// Order matters: the key pair is set while the old password is active, then SetPassword
        /// changes the password, and the encrypted private key is read only after that change.
        /// </summary>
        public static void AlcatrazChangePassword(String oldPassword, String newPassword,
            String publicKey, String encryptedPrivateKey, out String newEncryptedPrivateKey)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AlcatrazChangePassword|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret, MaskedSecret));
            ISecretManager2 secretManager = createSecretManager(new valvivex.lib.ValvivexContainer(), oldPassword);

            secretManager.SetKeyPair(publicKey, encryptedPrivateKey);
            secretManager.SetPassword(newPassword);

            newEncryptedPrivateKey = secretManager.GetEncryptedPrivateKey();
        }

        /// <summary>
        /// Decrypts encryptedPassword with the private key unlocked by alcatrazPassword. It uses a
        /// fresh manager, so any instance state is left untouched.
        /// </summary>
        public static String AlcatrazDecryptBlob(String publicKey, String encryptedPrivateKey,
            String alcatrazPassword, String encryptedPassword)
        {
            ISecretManager2 secretManager = createSecretManager(new valvivex.lib.ValvivexContainer(), alcatrazPassword);
            secretManager.SetKeyPair(publicKey, encryptedPrivateKey);

            return secretManager.DecryptText(encryptedPassword);
        }

        /// <summary>
        /// Encrypts password through IAlcatrazTools2 with publicKey, without creating a secret
        /// manager.
        /// </summary>
        public static String AlcatrazEncryptBlob(String publicKey, String encryptedPrivateKey,
            String alcatrazPassword, String password)
        {
            valvivex.lib.ValvivexContainer valvivexContainer = new valvivex.lib.ValvivexContainer();
            IAlcatrazTools2 alcatrazTools = valvivexContainer.Resolve<IAlcatrazTools2>();

            return alcatrazTools.EncryptText(publicKey, password);
        }

        /// <summary>
        /// Generates a new key pair protected by password and returns both halves through the out
        /// parameters, without touching any instance's manager.
        /// </summary>
        public static void AlcatrazResetPassword(String password, out String publicKey, out String encryptedPrivateKey)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AlcatrazResetPassword|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret));
            ISecretManager2 secretManager = createSecretManager(new valvivex.lib.ValvivexContainer(), password);

            secretManager.GenerateKeyPair();

            publicKey = secretManager.GetPublicKey();
            encryptedPrivateKey = secretManager.GetEncryptedPrivateKey();
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AlcatrazResetPassword|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret, publicKey, encryptedPrivateKey));
        }

        public void AlcatrazGenerate(String password, out String publicKey, out String encryptedPrivateKey)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AlcatrazGenerate|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret, MaskedSecret));
            // An empty string is rejected too, with ArgumentNullException rather than
            // ArgumentException.
            if (String.IsNullOrEmpty(password)) throw new ArgumentNullException("password");

            initSecretManager(password);

            // On a reused manager, generating replaces whatever key pair an earlier call had set.
            _secretManager.GenerateKeyPair();

            publicKey = _secretManager.GetPublicKey();
            encryptedPrivateKey = _secretManager.GetEncryptedPrivateKey();
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AlcatrazGenerate|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret, publicKey, encryptedPrivateKey));
        }

        public void AlcatrazLogin(String password, String publicKey, String encryptedPrivateKey)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+AlcatrazLogin|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), publicKey, encryptedPrivateKey, MaskedSecret));
            if (String.IsNullOrEmpty(password)) throw new ArgumentNullException("password");
            // The keys are checked with IsNullOrWhiteSpace but the password only with
            // IsNullOrEmpty, so a password made only of whitespace is accepted.
            if (String.IsNullOrWhiteSpace(publicKey)) throw new ArgumentNullException("publicKey");
            if (String.IsNullOrWhiteSpace(encryptedPrivateKey)) throw new ArgumentNullException("encryptedPrivateKey");

            // The password is set before SetKeyPair, the same order the static methods use.
            initSecretManager(password);

            _secretManager.SetKeyPair(publicKey, encryptedPrivateKey);
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-AlcatrazLogin|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), publicKey, encryptedPrivateKey));
        }

        /// <summary>
        /// Resolves a manager from the given container and applies the password before returning
        /// it, so every caller receives a manager that already holds a password.
        /// </summary>
        private static ISecretManager2 createSecretManager(valvivex.lib.ValvivexContainer container, String password)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+createSecretManager|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), container, MaskedSecret));
            ISecretManager2 secretManager = container.Resolve<ISecretManager2>();
            secretManager.SetPassword(password);
            return secretManager;
        }

        private ISecretManager2 createSecretManager(String password)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+createSecretManager|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret));
            // Handles an adaptor constructed with a null container by creating a container on
            // first need and keeping it for later calls.
            if (container == null) container = new valvivex.lib.ValvivexContainer();
            return createSecretManager(container, password);
        }

        private void initSecretManager(String password)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+initSecretManager|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), MaskedSecret));
            // The first call creates and stores the manager; later calls keep the same instance
            // and only change its password.
            if (_secretManager == null)
            {
                ISecretManager2 secretManager = createSecretManager(password);
                _secretManager = secretManager;
            }
            else
            {
                _secretManager.SetPassword(password);
            }
        }

    }
}
