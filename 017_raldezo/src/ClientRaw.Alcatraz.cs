/*
 * Wraps the credential-store operations named Alcatraz. Login, key generation and password reset
 * delegate to core or SecretManagerAdaptor, while each credential read or write builds a fresh
 * service or repository for the given window handle. The user-scoped variants encrypt or decrypt
 * the stored password locally with SecretManagerAdaptor, from the public key, encrypted private
 * key and Alcatraz password. As a result, the repository receives that password only in encrypted
 * form. AlcatrazLogin also keeps its inputs in alcatrazConfig for InvokeAlcatrazServiceData.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

using VALVIVEX.Tools.Alcatraz;
using VALVIVEX.Tools.cgmserver;
using valvivex.lib;

using cgmbackup;

using raldezo.Alcatraz;
using raldezo.cgmserver;
using raldezo.PCDR;

using Newtonsoft.Json.Linq;

namespace raldezo
{
	public partial class ClientRaw
	{
		/// <summary>
		/// Null until AlcatrazLogin runs with the ebooking64 setting at "1". It then holds the
		/// password, public key and encrypted private key, is replaced on each such login, and is
		/// passed to the ebooking module as JSON text.
		/// </summary>
		private JObject alcatrazConfig;

		/// <summary>
		/// A new service is built per call for this window handle and this assembly's version; the
		/// same holds for the other service-based methods below.
		/// </summary>
		public void AlcatrazDeleteCredential(int hwnd, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazDeleteCredential|{1}|{2}", ssIntf.DisplayName,
					DateTime.Now.ToString("o"), target));

			IAlcatrazService service = CreateAlcatrazService(hwnd);
			service.DeleteCredential(target);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazDeleteCredential|{1}|{2}", ssIntf.DisplayName,
					DateTime.Now.ToString("o"), target));
		}

		/// <summary>
		/// Key generation is left to core; the traces record whether the password was null, not the
		/// password itself.
		/// </summary>
		public void AlcatrazGenerate(string password, out string publicKey, out string encrypterPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazGenerate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
					password == null));

			core.AlcatrazGenerate(password, out publicKey, out encrypterPrivateKey);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazGenerate|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"),
					password == null, publicKey, encrypterPrivateKey));
		}

		/// <summary>
		/// Returns the targets the service reports for the zamId and public key; a null array is
		/// traced as null and returned as is.
		/// </summary>
		public string[] AlcatrazGetTargets(int hwnd, string zamId, string publicKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+LoadCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), zamId, publicKey));


			AlcatrazService service = CreateAlcatrazService(hwnd);
			string[] targets = service.GetTargets(zamId, publicKey);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-LoadCredential|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), zamId, publicKey, targets != null ? string.Join("|", targets) : null));

			return targets;
		}

		public ISimpleCredential AlcatrazLoadCredential(int hwnd, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+LoadCredential|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target));


			IAlcatrazService service = CreateAlcatrazService(hwnd);
			ISimpleCredential credentials = service.LoadCredential(target);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-LoadCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, credentials));

			return credentials;
		}

		/// <summary>
		/// Builds a request with the public key, its thumbprint, the target and both user ids, and
		/// fetches the login name and encrypted password from the repository. The password is then
		/// decrypted locally with the caller's key material and Alcatraz password. The returned
		/// credential is never null, and the exit trace shows the login name and whether the
		/// password is non-null.
		/// </summary>
		public ISimpleCredential AlcatrazLoadCredentialUser(int hwnd, string publicKey, string encryptedPrivateKey, string userId, string authUserId, string alcatrazPassword, string target)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, userId, authUserId, alcatrazPassword != null, target));

			CgmserverAlcatrasPasswordRepository repository = CreateAlcatrazRepository(hwnd);

			AlcatrasPasswordUserRequestBuilder builder = new AlcatrasPasswordUserRequestBuilder();
			string publicKeyThumbprint = AlcatrazServiceHelper.CalculateThumbprint(publicKey);
			builder.setPublicKey(publicKey);
			builder.setPublicKeyThumbprint(publicKeyThumbprint);
			builder.setTarget(target);
			builder.setUserId(userId);
			builder.setAuthUserId(authUserId);
			AlcatrasPasswordResponseWrapper response = repository.LoadCredentialUser(builder);

			string decryptedSecret = SecretManagerAdaptor.AlcatrazDecryptBlob(publicKey, encryptedPrivateKey, alcatrazPassword, response.getEncryptedPassword());
			SimpleCredential credential = new SimpleCredential()
			{
				LoginName = response.getLoginName(),
				Password = decryptedSecret
			};

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazLoadCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, userId, authUserId, alcatrazPassword != null, target, credential != null ? string.Format("{0}:{1}", credential.LoginName, credential.Password != null) : null));

			return credential;
		}

		public void AlcatrazLogin(string password, string publicKey, string encryptedPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazLogin|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encryptedPrivateKey));

			core.AlcatrazLogin(password, publicKey, encryptedPrivateKey);

			// The values are kept only when the setting is exactly "1"; otherwise any earlier
			// alcatrazConfig stays as it was.
			if ("1".Equals(ConfigurationManager.AppSettings["ebooking64"]))
			{
				alcatrazConfig = new JObject();
				alcatrazConfig.Add("password", password);
				alcatrazConfig.Add("publicKey", publicKey);
				alcatrazConfig.Add("encryptedPrivateKey", encryptedPrivateKey);
			}

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazLogin|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encryptedPrivateKey));
		}

		/// <summary>
		/// Calls SecretManagerAdaptor directly instead of core; the new public key and encrypted
		/// private key come back through the out parameters.
		/// </summary>
		public void AlcatrazResetPassword(string password, out string publicKey, out string encrypterPrivateKey)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazResetPassword|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null));

			SecretManagerAdaptor.AlcatrazResetPassword(password, out publicKey, out encrypterPrivateKey);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazResetPassword|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), password == null, publicKey, encrypterPrivateKey));
		}

		public void AlcatrazSaveCredential(int hwnd, string target, string loginName, string password)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazSaveCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, password == null));

			IAlcatrazService service = CreateAlcatrazService(hwnd);
			service.SaveCredential(target, loginName, password);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazSaveCredential|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), target, password == null));
		}

		/// <summary>
		/// The password is encrypted first, so a failing encryption stops before any request is
		/// sent. The repository gets the encrypted value together with the public key, its
		/// thumbprint, the target, the login name and both user ids.
		/// </summary>
		public void AlcatrazSaveCredentialUser(int hwnd, string publicKey, string encryptedPrivateKey, string alcatrazPassword, string userId, string authUserId, string target, string loginName, string password)
		{
			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|+AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, alcatrazPassword != null, userId, authUserId, target, loginName, password != null));

			CgmserverAlcatrasPasswordRepository repository = CreateAlcatrazRepository(hwnd);
			Alcatraz.cgmserver.SaveCredentialUserRequestBuilder builder = new Alcatraz.cgmserver.SaveCredentialUserRequestBuilder();

			string encreptedSecret = SecretManagerAdaptor.AlcatrazEncryptBlob(publicKey, encryptedPrivateKey, alcatrazPassword, password);
			string publicKeyThumbprint = AlcatrazServiceHelper.CalculateThumbprint(publicKey);
			builder.setLoginName(loginName);
			builder.setPassword(encreptedSecret);
			builder.setPublicKey(publicKey);
			builder.setPublicKeyThumbprint(publicKeyThumbprint);
			builder.setTarget(target);
			builder.setUserId(userId);
			builder.setAuthUserId(authUserId);
			repository.SaveCredentialUser(builder);

			Trace.WriteLineIf(ssIntf.Enabled,
				string.Format("[{0}]|-AlcatrazSaveCredentialUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}", ssIntf.DisplayName, DateTime.Now.ToString("o"), hwnd, publicKey, encryptedPrivateKey, alcatrazPassword != null, userId, authUserId, target, loginName, password != null));
		}
	}
}
