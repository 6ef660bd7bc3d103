/*
 * Lists targets for a user and stores, loads and deletes credentials through a password
 * repository. Each operation fills a request builder and passes it to the repository. Credential
 * requests carry the secret manager's public key and its thumbprint from AlcatrazServiceHelper.
 * GetTargets uses the caller's key instead. Passwords are encrypted by the secret manager before
 * saving and decrypted after loading, so a load only succeeds with the manager that did the save.
 * Every call writes entry and exit trace lines marked "+" and "-".
 */
using VALVIVEX.Tools.Alcatraz;
using VALVIVEX.Tools.cgmserver;
using valvivex.lib.Alcatraz;
using System;
using System.Diagnostics;

namespace raldezo.Alcatraz {
    public class AlcatrazService : IAlcatrazService {

        /// <summary>
        /// Receives every request builder and is set only in the constructor.
        /// </summary>
        private CgmserverAlcatrasPasswordRepository repository;
        /// <summary>
        /// Supplies the public key sent with credential requests and performs the encryption in
        /// SaveCredential and the decryption in LoadCredential.
        /// </summary>
        private ISecretManager2 _secretManager;

        /// <summary>
        /// The switch is named after the lowercased type name, and its default value "1" leaves
        /// tracing enabled unless configuration overrides it.
        /// </summary>
        private static BooleanSwitch ssIntf = new BooleanSwitch(
            typeof(AlcatrazService).Name.ToLowerInvariant(),
            "Protokoluje rozhrani " + typeof(AlcatrazService).ToString(),
            "1");

        public AlcatrazService(CgmserverAlcatrasPasswordRepository repository, ISecretManager2 secretManager) {
            this.repository = repository;
            this._secretManager = secretManager;
        }

        /// <summary>
        /// Uses the key passed by the caller, not the secret manager's key, and derives the
        /// thumbprint from that same string. The repository result is returned as is and may be
        /// null, which the exit trace allows for.
        /// </summary>
        public string[] GetTargets(string userId, string publicKey) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetTargets|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), userId, publicKey));

            var builder = new TargetsRequestBuilder();
            builder.setUserId(userId);
            builder.setPublicKey(publicKey);
            builder.setPublicKeyThumbprint(AlcatrazServiceHelper.CalculateThumbprint(publicKey));

            var ret = this.repository.GetTargets(builder).GetTargets();

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetTargets|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                (ret != null) ? string.Join("|", ret) : null));

            return ret;
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can only be called through
        /// IAlcatrazService. A null or empty target throws ArgumentNullException in both cases.
        /// </summary>
        void IAlcatrazService.DeleteCredential(string target) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+DeleteCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));

            if (string.IsNullOrEmpty(target)) {
                throw new ArgumentNullException("target");
            }

            var builder = new AlcatrasPasswordRequestBuilder();
            builder.setTarget(target);
            var pubKey = this._secretManager.GetPublicKey();
            builder.setPublicKey(pubKey);
            builder.setPublicKeyThumbprint(AlcatrazServiceHelper.CalculateThumbprint(pubKey));

            this.repository.DeleteCredential(builder);

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-DeleteCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));
        }

        /// <summary>
        /// Returns a SimpleCredential holding the response's login name and the decrypted password,
        /// or null when the repository holds no password for the target.
        /// </summary>
        ISimpleCredential IAlcatrazService.LoadCredential(string target) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+LoadCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));

            if (string.IsNullOrEmpty(target)) {
                throw new ArgumentNullException("target");
            }

            var builder = new AlcatrasPasswordRequestBuilder();
            builder.setTarget(target);
            var pubKey = this._secretManager.GetPublicKey();
            builder.setPublicKey(pubKey);
            builder.setPublicKeyThumbprint(AlcatrazServiceHelper.CalculateThumbprint(pubKey));

            ISimpleCredential ret = null;
            var ctrnResponse = this.repository.LoadCredential(builder);
            // A null, empty or whitespace encrypted password counts as no stored credential and
            // leads to the null result below.
            if (!string.IsNullOrWhiteSpace(ctrnResponse.getEncryptedPassword())) {
                if (this._secretManager == null) {
                    throw new InvalidOperationException("Object is not initialized");
                }
                var decrPassword = this._secretManager.DecryptText(ctrnResponse.getEncryptedPassword());
                return new SimpleCredential { LoginName = ctrnResponse.getLoginName(), Password = decrPassword };
            }

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-LoadCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, ret));

            return ret;
        }

        /// <summary>
        /// The login name may be null or empty, but the target and password may not. The trace
        /// shows a fixed mask in place of the password, so the plain text never reaches the log.
        /// </summary>
        void IAlcatrazService.SaveCredential(string target, string loginName, string password) {
            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+SaveCredential|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                target, loginName, "*****"));

            if (string.IsNullOrEmpty(target)) {
                throw new ArgumentNullException("target");
            }
            if (string.IsNullOrEmpty(password)) {
                throw new ArgumentNullException("password");
            }
            if (this._secretManager == null) {
                throw new InvalidOperationException("Object is not initialized");
            }

            var builder = new cgmserver.SaveCredentialRequestBuilder();
            builder.setTarget(target);
            builder.setPublicKey(this._secretManager.GetPublicKey());
            builder.setLoginName(loginName);
            // Only the encrypted form is put in the builder, so the repository never receives the
            // plain password.
            var encrPassword = this._secretManager.EncryptText(password);
            builder.setPassword(encrPassword);
            var thBprint = AlcatrazServiceHelper.CalculateThumbprint(this._secretManager.GetPublicKey());
            builder.setPublicKeyThumbprint(thBprint);

            this.repository.SaveCredential(builder);

            Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-SaveCredential|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
                target, loginName, "*****"));
        }
    }
}
