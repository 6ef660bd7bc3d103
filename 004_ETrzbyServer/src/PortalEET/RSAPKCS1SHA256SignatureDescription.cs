/*
 * Describes RSA PKCS#1 signatures over SHA-256 digests, so that .NET signing and verification code
 * that looks up a SignatureDescription can build matching objects. The constructor records the
 * algorithm type names, and each factory method binds the given key and sets the hash to SHA256.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace ETrzbyServer.PortalEET
{
	public sealed class RSAPKCS1SHA256SignatureDescription : SignatureDescription
	{
		public RSAPKCS1SHA256SignatureDescription()
		{
			base.KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
			base.DigestAlgorithm = typeof(SHA256Cng).FullName;
			base.FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
			base.DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
		}

		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			RSAPKCS1SignatureDeformatter result = new RSAPKCS1SignatureDeformatter(key);
			result.SetHashAlgorithm("SHA256");
			return result;
		}

		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			RSAPKCS1SignatureFormatter result = new RSAPKCS1SignatureFormatter(key);
			result.SetHashAlgorithm("SHA256");
			return result;
		}
	}
}
