/*
 * Wraps an X.509 certificate in a serializable descriptor whose properties are copied once from a
 * library Certificate wrapper, including a precomputed flag for TLS client-authentication
 * suitability. Static helpers open a certificate store (current user, local machine or the running
 * service's personal store) and wrap every certificate in it. They then filter the set, search it
 * by issuer and serial number, or return the raw X509Certificate2. Equality compares issuer and
 * serial number, so a descriptor matches other representations of the same certificate, while
 * Union merges lists by thumbprint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using valvivex.lib.Certificates;

namespace ECommunicationServer.Certificates
{
	[Serializable]
	public class CertificateDescriptor : ICertificate, ICertificateInfo
	{
		/// <summary>
		/// Leaves every property at its default; the other constructors fill them through FillFrom.
		/// </summary>
		public CertificateDescriptor()
		{
		}

		public CertificateDescriptor(VALVIVEX.Tools.Certificates.Certificate certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");

			FillFrom(certificate);
		}

		public CertificateDescriptor(X509Certificate2 certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");

			FillFrom(new VALVIVEX.Tools.Certificates.Certificate(certificate));
		}
		#region ICertificateInfo Members

		public string Subject { get; private set; }

		public string SubjectCN { get; private set; }

		public string Issuer { get; private set; }

		public string IssuerCN { get; private set; }

		public string KeyUsage { get; private set; }
		
		public string EnhancedKeyUsage { get; private set; }

		public string FriendlyName { get; private set; }

		public DateTime NotAfter { get; private set; }

		public DateTime NotBefore { get; private set; }

		public bool HasPrivateKey { get; private set; }

		public string SerialNumber { get; private set; }
		
		public string Thumbprint { get; private set; }

		public bool UsableForClientAuthentication { get; private set; }

		/// <summary>
		/// True both after NotAfter and before NotBefore, so a not-yet-valid certificate also
		/// counts as expired; evaluated against local time on each read.
		/// </summary>
		public bool IsExpired
		{
			get
			{
				return NotBefore > DateTime.Now || NotAfter < DateTime.Now;
			}
		}

		#endregion
		#region ICertificate Members

		public X509Certificate2 Certificate { get; private set; }

		#endregion
		/// <summary>
		/// Called only from the constructors, since every setter is private, so the descriptor is a
		/// snapshot taken at construction.
		/// </summary>
		void FillFrom(VALVIVEX.Tools.Certificates.Certificate certificate)
		{
			Subject = certificate.Subject;
			SubjectCN = certificate.SubjectCN;
			Issuer = certificate.Issuer;
			IssuerCN = certificate.IssuerCN;
			KeyUsage = certificate.KeyUsage;
			EnhancedKeyUsage = certificate.EnhancedKeyUsage;
			FriendlyName = certificate.FriendlyName;
			NotAfter = certificate.NotAfter;
			NotBefore = certificate.NotBefore;
			HasPrivateKey = certificate.HasPrivateKey;
			SerialNumber = certificate.SerialNumber;
			Thumbprint = certificate.Thumbprint;

			// Uses the same test that LoadAllFromStore applies when onlyForClientAuthentication is
			// set.
			UsableForClientAuthentication = IsUsableForClientAuthentication(certificate.InnerCertificate);
			
			Certificate = certificate.InnerCertificate;
		}

		/// <summary>
		/// Equal when issuer and serial number match, ignoring case under the current culture. It
		/// accepts ICertificateInfo, ICertificate and plain X509Certificate arguments, reading the
		/// serial of the last through GetSerialNumberString; anything else, including null, is
		/// unequal.
		/// </summary>
		public override bool Equals(object obj)
		{
			ICertificateInfo ciObj = obj as ICertificateInfo;
			if (ciObj != null)
				return this.Issuer.Equals(ciObj.Issuer, StringComparison.CurrentCultureIgnoreCase)
					&& this.SerialNumber.Equals(ciObj.SerialNumber, StringComparison.CurrentCultureIgnoreCase);

			ICertificate certObj = obj as ICertificate;
			if (certObj != null)
				return this.Issuer.Equals(((ICertificateInfo)certObj).Issuer, StringComparison.CurrentCultureIgnoreCase)
					&& this.SerialNumber.Equals(((ICertificateInfo)certObj).SerialNumber, StringComparison.CurrentCultureIgnoreCase);

			X509Certificate cert = obj as X509Certificate;
			if (cert != null)
				return this.Issuer.Equals(cert.Issuer, StringComparison.CurrentCultureIgnoreCase)
					&& this.SerialNumber.Equals(cert.GetSerialNumberString(), StringComparison.CurrentCultureIgnoreCase);

			return false;
		}

		public override int GetHashCode()
		{
			// Null issuer or serial hash as empty strings.
			return (this.Issuer ?? string.Empty).GetHashCode() ^ (this.SerialNumber ?? string.Empty).GetHashCode();
		}
		#region Statics

		/// <summary>
		/// includeExpired keeps certificates outside their validity window, includeWithoutPrivKey
		/// keeps those lacking a private key, and onlyForClientAuthentication drops those failing
		/// IsUsableForClientAuthentication. Store order is preserved.
		/// </summary>
		internal static CertificateDescriptor[] LoadAllFromStore(CertStoreLocation storeLocation, bool includeExpired, bool includeWithoutPrivKey, bool onlyForClientAuthentication)
		{
			VALVIVEX.Tools.Certificates.CertificateCollection certificates = LoadCertificatesFromStore(storeLocation);

			List<CertificateDescriptor> result = new List<CertificateDescriptor>();
			foreach (VALVIVEX.Tools.Certificates.Certificate c in certificates)
			{
				if (!includeExpired && IsCertExpired(c))
					continue;

				if (!includeWithoutPrivKey && !c.HasPrivateKey)
					continue;

				if (onlyForClientAuthentication && !IsUsableForClientAuthentication(c.InnerCertificate))
					continue;

				result.Add(new CertificateDescriptor(c));
			}

			return result.ToArray();
		}

		/// <summary>
		/// Returns a descriptor for the first store certificate equal to the issuer and serial
		/// pair, as judged by the wrapper's Equals, or null when none matches.
		/// </summary>
		internal static CertificateDescriptor LoadFromStore(CertStoreLocation storeLocation, string issuer, string serialNumber)
		{
			if (string.IsNullOrEmpty(issuer))
				throw new ArgumentNullException("issuer");

			if (string.IsNullOrEmpty(serialNumber))
				throw new ArgumentNullException("serialNumber");

			VALVIVEX.Tools.Certificates.CertificateInfo ci = new VALVIVEX.Tools.Certificates.CertificateInfo(issuer, serialNumber);

			VALVIVEX.Tools.Certificates.CertificateCollection certificates = LoadCertificatesFromStore(storeLocation);
			foreach (VALVIVEX.Tools.Certificates.Certificate c in certificates)
				if (c.Equals(ci))
					return new CertificateDescriptor(c);

			return null;
		}

		/// <summary>
		/// Same search as LoadFromStore, but returns the underlying X509Certificate2, or null.
		/// </summary>
		internal static X509Certificate2 FindCertificateInStore(CertStoreLocation storeLocation, ICertificateInfo ci)
		{
			if (ci == null)
				throw new ArgumentNullException("ci");

			VALVIVEX.Tools.Certificates.CertificateCollection certificates = LoadCertificatesFromStore(storeLocation);
			foreach (VALVIVEX.Tools.Certificates.Certificate c in certificates)
				if (c.Equals(ci))
					return c.InnerCertificate;

			return null;
		}

		/// <summary>
		/// Copies every certificate out so the store can be closed in the finally block; an
		/// unopened CurrentService store yields an empty collection.
		/// </summary>
		private static VALVIVEX.Tools.Certificates.CertificateCollection LoadCertificatesFromStore(CertStoreLocation storeLocation)
		{
			VALVIVEX.Tools.Certificates.CertificateCollection result = new VALVIVEX.Tools.Certificates.CertificateCollection();

			X509Store store = null;
			try
			{
				store = OpenStore(storeLocation);
				if (store != null)
				{
					X509Certificate2Enumerator e = store.Certificates.GetEnumerator();
					while (e.MoveNext())
					{
						X509Certificate2 cert = e.Current;
						result.Add(new VALVIVEX.Tools.Certificates.Certificate(cert));
					}
				}
			}
			finally
			{
				if (store != null)
					store.Close();
			}

			return result;
		}

		private static X509Store OpenStore(CertStoreLocation storeLocation)
		{
			X509Store store = null;
			switch (storeLocation)
			{
				case CertStoreLocation.CurrentUser:
					store = new X509Store(StoreLocation.CurrentUser);
					store.Open(OpenFlags.ReadOnly);
					break;
				case CertStoreLocation.LocalMachine:
					store = new X509Store(StoreLocation.LocalMachine);
					store.Open(OpenFlags.ReadOnly);
					break;
				case CertStoreLocation.CurrentService:
					// With a blank service name the store stays null, and callers receive no
					// certificates.
					string serviceName = ServerContext.GetCurrentServiceName();
					if (!string.IsNullOrWhiteSpace(serviceName))
					{
						IntPtr pStore = IntPtr.Zero;
						try
						{
							pStore = NativeMethods.CertOpenStore(10/*CERT_STORE_PROV_SYSTEM_A*/, 0, IntPtr.Zero, 0x0005C000/*CERT_SYSTEM_STORE_SERVICES | CERT_STORE_READONLY_FLAG | CERT_STORE_OPEN_EXISTING_FLAG*/, serviceName + "\\My");
							if (pStore == IntPtr.Zero)
								throw new System.Security.Cryptography.CryptographicException(System.Runtime.InteropServices.Marshal.GetLastWin32Error());

							store = new X509Store(pStore);
						}
						finally
						{
							// The native handle is released here after wrapping, whether or not
							// wrapping succeeded.
							if (pStore != IntPtr.Zero)
								NativeMethods.CertCloseStore(pStore, 0);
						}
					}
					break;
				default:
					throw new InvalidEnumArgumentException("storeLocation", (int)storeLocation, typeof(CertStoreLocation));
			}

			return store;
		}

		/// <summary>
		/// Same validity-window test as IsExpired, applied to the wrapper before any descriptor
		/// exists.
		/// </summary>
		private static bool IsCertExpired(VALVIVEX.Tools.Certificates.Certificate cert)
		{
			DateTime now = DateTime.Now;
			return now > cert.NotAfter || now < cert.NotBefore;
		}

		/// <summary>
		/// Checks whether the specified certificate contains all necessary infrastructure
		/// for authenticating TLS client (web request client) to server authentication.
		/// </summary>
		/// <remarks>
		/// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa376079(v=vs.85).aspx
		/// </remarks>
		/// <param name="cert"></param>
		/// <returns></returns>
		private static bool IsUsableForClientAuthentication(X509Certificate2 cert)
		{
			// check for "Key Usage" extension (if it exists it MUST contain proper bits set)

			X509KeyUsageExtension kuExt = (X509KeyUsageExtension)cert.Extensions[NativeMethods.szOID_KEY_USAGE];
			if (kuExt != null)
			{
				// check for key encipherment and key agreement
				if ((kuExt.KeyUsages & X509KeyUsageFlags.KeyEncipherment) == 0
					&& (kuExt.KeyUsages & X509KeyUsageFlags.KeyAgreement) == 0)
				{
					// Either bit is enough; only a Key Usage extension lacking both rejects the
					// certificate.
					return false;
				}
			}

			// check for "Enhanced Key Usage" extension (if it exists it SHOULD contain proper OIDs)

			X509EnhancedKeyUsageExtension ekuExt = (X509EnhancedKeyUsageExtension)cert.Extensions[NativeMethods.szOID_ENHANCED_KEY_USAGE];
			if (ekuExt != null)
			{
				// look for 1.3.6.1.5.5.7.3.2 (Client Authentication) OID
				if (ekuExt.EnhancedKeyUsages["1.3.6.1.5.5.7.3.2"] == null)
					return false;
			}

			// A certificate carrying neither extension is accepted.
			return true;
		}

		/// <summary>
		/// Merges two lists by thumbprint, ignoring case, and also folds duplicates within a single
		/// list. On a clash the first occurrence keeps its position but is replaced when only the
		/// later one has a private key. For example, T1 without a key in descA and T1 with a key in
		/// descB give one T1 entry, taken from descB. Each item is looked up linearly, so cost
		/// grows with the product of the list sizes.
		/// </summary>
		internal static CertificateDescriptor[] Union(CertificateDescriptor[] descA, CertificateDescriptor[] descB)
		{
			List<CertificateDescriptor> result = new List<CertificateDescriptor>(descA.Length + descB.Length);
			foreach (CertificateDescriptor d in descA)
			{
				int i = result.FindIndex((C) => string.Equals(C.Thumbprint, d.Thumbprint, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
				{
					if (d.HasPrivateKey && !result[i].HasPrivateKey)
						result[i] = d;
				}
				else
				{
					result.Add(d);
				}
			}
			foreach (CertificateDescriptor d in descB)
			{
				int i = result.FindIndex((C) => string.Equals(C.Thumbprint, d.Thumbprint, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
				{
					if (d.HasPrivateKey && !result[i].HasPrivateKey)
						result[i] = d;
				}
				else
				{
					result.Add(d);
				}
			}

			return result.ToArray();
		}
		#endregion
	}
}
