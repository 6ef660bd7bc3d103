/*
 * Signs one element of an XmlDocument with an enveloped XML signature that carries XAdES
 * qualifying properties. SignXml looks up the certificate and takes its private key. It chooses
 * the signature method URI from the key type, references the whole document through enveloped and
 * exclusive canonicalization transforms, and attaches the certificate chain as KeyInfo.
 * AddXAdESProperties then adds the signed-properties reference and object, and the signature is
 * computed and appended inside the signed element. Problems end in a quiet return, a notice or a
 * CsszException, chosen by the service name and ComStarter.AutoShowExceptions. The ECDSA
 * description and formatter let SignedXml handle the ecdsa-sha256 method once it is registered in
 * CryptoConfig.
 */
using valvivex.eNeschopenka.logger;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace valvivex.eNeschopenka
{
    [ComVisible(false)]
    public class XmlSigner
    {
        #region SignXml

        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool CryptEnumProviders
        (
            [MarshalAs(UnmanagedType.U4)] int dwIndex,
            [MarshalAs(UnmanagedType.U4)] int pdwReserved,
            [MarshalAs(UnmanagedType.U4)] int dwFlags,
            [MarshalAs(UnmanagedType.U4)] ref int pdwProvType,
            StringBuilder pszProvName,
            [MarshalAs(UnmanagedType.U4)] ref int pcbProvName
        );

        /// <summary>
        /// Elektronicky podepíše XML dokument certifikátem
        /// </summary>
        /// <param name="doc">Dokument, který chceme podepsat</param>
        /// <param name="certificateInfo">Certifikát, kterým chceme dokument podepsat</param>
        /// <param name="elementToSign">Element dokumentu, který chceme podepsat</param>
        public static void SignXml(XmlDocument doc, ICertificateInfoFull certificateInfo, string elementToSign, string serviceName)
        {
            // A null certificate from the store lookup is handled by the check below, not here.
            Logger.Method();
            var certStore = new CertStoreHelper();
            var certificate = certStore.GetCertificateFromStore(certificateInfo);

            // Builds the certificate identification used in the error messages: the hash when one
            // is given, otherwise issuer and serial. For an empty hash, issuer "CA" and serial
            // "01" it returns " / CA / 01"; for hash "AB" it returns ", hash: AB".
            string IdentifikaceCertifikatu()
            {
                string Identifikace;
                if (String.IsNullOrEmpty(certificateInfo.HashString))
                    Identifikace = " / " + certificateInfo.Issuer + " / " + certificateInfo.SerialNumber;
                else Identifikace = ", hash: " + certificateInfo.HashString;
                return Identifikace;
            }

            // For the test service name the method returns quietly and leaves the document
            // unsigned. Otherwise, with AutoShowExceptions set, it logs, shows a timed notice and
            // returns; without that setting it throws CsszException 10011. The same three-way
            // pattern repeats for the private key and expiry checks below.
            if (certificate == null)
            {
                var message = string.Format("Nebyl nalezen podpisový certifikát uživatele ({0}).", IdentifikaceCertifikatu());
                if ((serviceName != "IkreDpnTestService"))
                {
                    if (ComStarter.AutoShowExceptions)
                    {
                        Logger.Result(new LoggerParams("return", message + " Podání nebude elektronicky podepsáno."));
                        UI.Forms.InformationMessageBox.ShowModalTimer(null, $"{message}\nPodání nebude elektronicky podepsáno.", "Upozornění", 5);
                        return;
                    }
                    throw new CsszException(10011, message);
                }
                return;
            }
            // The typed accessors are tried in the order RSA, ECDsa, DSA, and the first key found
            // is used. Its type later decides the signature method URI.
            AsymmetricAlgorithm k = null;
            RSA rsa0 = certificate.GetRSAPrivateKey();
            if (rsa0 != null)
                k = rsa0;
            else
            {
                ECDsa ecDsa0 = certificate.GetECDsaPrivateKey();
                if (ecDsa0 != null)
                    k = ecDsa0;
                else
                {
                    DSA dsa0 = certificate.GetDSAPrivateKey();
                    if (dsa0 != null)
                        k = dsa0;
                }
            }
            if (k == null)
            {
                // Falls back to the legacy PrivateKey property. If that is also null and the
                // service is the test one, execution continues with no key, and the fallback block
                // further down tries once more.
                k = certificate.PrivateKey;
                if (k == null)
                {
                    var message = string.Format("K osobnímu certifikátu {0} nebyl nalezen odkaz na privátní klíč.", IdentifikaceCertifikatu());
                    if ((serviceName != "IkreDpnTestService"))
                    {
                        if (ComStarter.AutoShowExceptions)
                        {
                            Logger.Result(new LoggerParams("return", message + " Podání nebude elektronicky podepsáno."));
                            UI.Forms.InformationMessageBox.ShowModalTimer(null, $"{message}\nPodání nebude elektronicky podepsáno.", "Upozornění", 5);
                            return;
                        }
                        throw new CsszException(10026, message);
                    }
                }
            }

            // Compares the certificate's end of validity with local time. The key already obtained
            // is disposed before the method leaves. With the test service name, an expired
            // certificate still goes on to signing.
            if (certificate.NotAfter < DateTime.Now)
            {
                var message = string.Format("Osobní certifikát již není platný.\nDatum platnosti skončila dne {0}.", certificate.NotAfter.ToString());
                if ((serviceName != "IkreDpnTestService"))
                {
                    if (ComStarter.AutoShowExceptions)
                    {
                        Logger.Result(new LoggerParams("return", message + " Podání nebude elektronicky podepsáno."));
                        UI.Forms.InformationMessageBox.ShowModalTimer(null, $"{message}\nPodání nebude elektronicky podepsáno.", "Upozornění", 5);
                        k?.Dispose();
                        return;
                    }
                    k?.Dispose();
                    throw new CsszException(10027, message);
                }
            }
            // With the namespace left empty, the local-name() XPath branch is taken, so the
            // element is found whatever namespace it is in. The first match in document order is
            // the one signed, and no match throws.
            var signatureElementNamespace = "";
            XmlElement elementToSignEl = null;
            //getElementsByTagName method call with only a single String parameter cannot be used to retrieve elements in a namespace. 
            var nodeList = string.IsNullOrWhiteSpace(signatureElementNamespace) ? doc.SelectNodes("//*[local-name()='" + elementToSign + "']") : doc.GetElementsByTagName(elementToSign, signatureElementNamespace);
            if (nodeList.Count == 0)
                throw new Exception("No element '" + elementToSign + "' was found");
            elementToSignEl = (XmlElement)nodeList[0];

            // Every id in the signature derives from this one. For "xmldsig-<guid>", the signature
            // value id becomes "xmldsig-<guid>-sigvalue", the document reference "-ref0" and the
            // XAdES signed properties "-signedprops", which AddXAdESProperties points back at.
            var signatureId = "xmldsig-" + Guid.NewGuid().ToString();

            XmlSigned signedXml = null;
            if (elementToSignEl == null)
            {
                signedXml = new XmlSigned(doc);
            }
            else
            {
                signedXml = new XmlSigned(elementToSignEl);
            }

            signedXml.Signature.Id = signatureId;

            // The method gets here without a key only when the test service name let the earlier
            // private-key check pass. It tries RSACertificateExtensions.GetRSAPrivateKey by
            // reflection, then a cast of PrivateKey, and stops with a notice if neither yields a
            // key.
            if (k == null)
            {
                try
                {
                    Type type0 = Type.GetType("System.Security.Cryptography.X509Certificates.RSACertificateExtensions, System.Core, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089");
                    if (type0 != null)
                        k = type0.InvokeMember("GetRSAPrivateKey", BindingFlags.InvokeMethod, null, null, new object[] { certificate }) as RSA;
                }
                catch
                {
                    try
                    {
                        k = (RSA)certificate.PrivateKey;
                    }
                    catch
                    {
                        Logger.Result(new LoggerParams("return", "Nelze načíst privátní klíč z podpisu. Podání nebude elektronicky podepsáno."));
                        UI.Forms.InformationMessageBox.Show(null, "Nelze načíst privátní klíč z podpisu.\nPodání nebude elektronicky podepsáno.", "Upozornění");
                        return;
                    }
                }
                if (k == null)
                {
                    Logger.Result(new LoggerParams("return", "Nelze inicializovat systémový kryptografický algoritmus. Podání nebude elektronicky podepsáno."));
                    UI.Forms.InformationMessageBox.Show(null, "Nelze inicializovat systémový kryptografický algoritmus.\nPodání nebude elektronicky podepsáno.", "Upozornění");
                    return;
                }
            }
            // The key type picks the SignatureMethod URI. For ECDsa,
            // EcdsaSha256SignatureDescription is first registered under the ecdsa-sha256 URI so
            // SignedXml can create a formatter for it. DSA uses dsa-sha256, and any other key,
            // including RSA, gets rsa-sha256.
            signedXml.SigningKey = k;
            if (k is ECDsa)
            {
                CryptoConfig.AddAlgorithm(typeof(EcdsaSha256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256");
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256";
            }
            else if (k is DSA)
            {
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2009/xmldsig11#dsa-sha256";
            }
            else
            {
                signedXml.SignedInfo.SignatureMethod = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
            }
            signedXml.SignatureValueId = signedXml.Signature.Id + "-sigvalue";

            // An empty Uri references the whole document containing the signature. The enveloped
            // transform strips the signature itself before digesting, and exclusive
            // canonicalization (including comments, as the true argument requests) normalizes the
            // content before the SHA-256 digest.
            var reference = new Reference();
            reference.Uri = "";
            reference.Id = signedXml.Signature.Id + "-ref0";

            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform(true));
            reference.DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256";

            signedXml.AddReference(reference);

            // KeyInfo has to be set before AddXAdESProperties runs, because that method reads the
            // certificates from the first KeyInfo clause. WholeChain puts the signer and its chain
            // there, so each chain certificate gets its own Cert entry.
            signedXml.KeyInfo = new KeyInfo();
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate, X509IncludeOption.WholeChain));
            AddXAdESProperties(doc, signedXml, certificate); //XAdES

            try
            {
                // On failure the exception is logged. A CsszException 10029 is thrown unless
                // AutoShowExceptions is set or the test service is running; in those cases a modal
                // notice is shown and the document stays unsigned. The finally disposes the key on
                // every path, so it must not be used afterwards.
                signedXml.ComputeSignature();
            }
            catch (Exception e)
            {
                Logger.Exception(e, false);
                if (!ComStarter.AutoShowExceptions && serviceName != "IkreDpnTestService")
                    throw new CsszException(e, 10029, "Podání se nepodařilo elektronicky podepsat.");
                UI.Forms.InformationMessageBox.ShowModal(null, "Podání se nepodařilo elektronicky podepsat.\nPodání nebude elektronicky podepsáno.", "Upozornění");
                return;
            }
            finally
            {
                k.Dispose();
            }

            // ImportNode with a deep copy brings the signature element into doc, because
            // AppendChild accepts only nodes owned by the same document. Placing it inside the
            // signed element matches the enveloped transform used in the reference.
            var signed = signedXml.GetXml();

            if (elementToSignEl != null)
            {
                elementToSignEl.AppendChild(doc.ImportNode(signed, true));
            }
            else
            {
                doc.DocumentElement.AppendChild(doc.ImportNode(signed, true));
            }
            Logger.Result();
        }

        /// <summary>
        /// Adds a second reference, of type SignedProperties, pointing at
        /// "#&lt;id&gt;-signedprops", and a ds:Object holding QualifyingProperties whose
        /// SignedProperties element carries that same Id. This way the signing time and certificate
        /// digests are covered by the signature. It must run after KeyInfo is set and before
        /// ComputeSignature.
        /// </summary>
        private static void AddXAdESProperties(XmlDocument document, XmlSigned xadesSignedXml, X509Certificate2 signingCertificate)
        {
            var signedPropertiesReference = new Reference
            {
                Uri = "#" + xadesSignedXml.Signature.Id + "-signedprops",
                Type = "http://uri.etsi.org/01903/v1.3.2#SignedProperties",
                DigestMethod = "http://www.w3.org/2001/04/xmlenc#sha256"
            };
            // Exclusive canonicalization without comments here, unlike the document reference,
            // which includes them.
            signedPropertiesReference.AddTransform(new XmlDsigExcC14NTransform());
            xadesSignedXml.AddReference(signedPropertiesReference);

            #region object

            var objectEl = document.CreateElement("ds", "Object", "http://www.w3.org/2000/09/xmldsig#");

            var qualifyingPropertiesEl = document.CreateElement("valvivex", "QualifyingProperties", "http://uri.etsi.org/01903/v1.3.2#");
            // Target ties the qualifying properties to the signature by its Id, for example
            // "#xmldsig-<guid>".
            qualifyingPropertiesEl.SetAttribute("Target", "#" + xadesSignedXml.Signature.Id);
            objectEl.AppendChild(qualifyingPropertiesEl);


            var signedPropertiesEl = document.CreateElement("valvivex", "SignedProperties", "http://uri.etsi.org/01903/v1.3.2#");
            signedPropertiesEl.SetAttribute("Id", xadesSignedXml.Signature.Id + "-signedprops");
            qualifyingPropertiesEl.AppendChild(signedPropertiesEl);

            var signedSignaturePropertiesEl = document.CreateElement("valvivex", "SignedSignatureProperties", "http://uri.etsi.org/01903/v1.3.2#");
            signedPropertiesEl.AppendChild(signedSignaturePropertiesEl);

            var signingTimeEl = document.CreateElement("valvivex", "SigningTime", "http://uri.etsi.org/01903/v1.3.2#");
            // Local time with milliseconds and the UTC offset, which "zzz" writes in a form such
            // as +01:00.
            signingTimeEl.InnerText = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz");
            signedSignaturePropertiesEl.AppendChild(signingTimeEl);

            var signingCertificateSigningCertificateEl = document.CreateElement("valvivex", "SigningCertificate", "http://uri.etsi.org/01903/v1.3.2#");
            signedSignaturePropertiesEl.AppendChild(signingCertificateSigningCertificateEl);

            // Only the first KeyInfo clause is read and cast to KeyInfoX509Data. This holds for
            // the SignXml path, which adds exactly that clause. Each certificate in it, the signer
            // and the chain, gets a Cert entry.
            var keyEnumerator = xadesSignedXml.KeyInfo.GetEnumerator();

            if (keyEnumerator.MoveNext())
            {
                foreach (X509Certificate2 cert in ((KeyInfoX509Data)keyEnumerator.Current).Certificates)
                {
                    var certEl = document.CreateElement("valvivex", "Cert", "http://uri.etsi.org/01903/v1.3.2#");
                    signingCertificateSigningCertificateEl.AppendChild(certEl);

                    var certDigestEl = document.CreateElement("valvivex", "CertDigest", "http://uri.etsi.org/01903/v1.3.2#");
                    certEl.AppendChild(certDigestEl);

                    // DigestMethod and DigestValue are created with no prefix in the xmldsig
                    // namespace, so they serialize with a default namespace declaration of their
                    // own.
                    var digestMethodEl = document.CreateElement("DigestMethod", "http://www.w3.org/2000/09/xmldsig#");
                    var digestMethodAttribute = document.CreateAttribute("Algorithm");
                    digestMethodEl.Attributes.Append(digestMethodAttribute);
                    certDigestEl.AppendChild(digestMethodEl);


                    var digestValueEl = document.CreateElement("DigestValue", "http://www.w3.org/2000/09/xmldsig#");

                    // Each certificate's digest follows that certificate's own signature
                    // algorithm. Its OID is mapped to a hash name for HashAlgorithm.Create and to
                    // the matching URI written into Algorithm. Then the certificate's raw DER
                    // bytes are hashed and Base64 encoded.
                    using (var hashAlgorithm = HashAlgorithm.Create(GetHashAlgorithmName(cert.SignatureAlgorithm.Value, out string url)))
                    {
                        digestMethodAttribute.InnerText = url;
                        digestValueEl.InnerText = Convert.ToBase64String(hashAlgorithm.ComputeHash(cert.RawData));
                    }

                    certDigestEl.AppendChild(digestValueEl);

                    var issuerSerialEl = document.CreateElement("valvivex", "IssuerSerial", "http://uri.etsi.org/01903/v1.3.2#");
                    certEl.AppendChild(issuerSerialEl);

                    var issuerNameEl = document.CreateElement("X509IssuerName", "http://www.w3.org/2000/09/xmldsig#");
                    issuerNameEl.InnerText = cert.Issuer;
                    issuerSerialEl.AppendChild(issuerNameEl);

                    var serialNumberEl = document.CreateElement("X509SerialNumber", "http://www.w3.org/2000/09/xmldsig#");
                    serialNumberEl.InnerText = cert.SerialNumber;
                    issuerSerialEl.AppendChild(serialNumberEl);
                }
            }

            var signedDataObjectPropertiestEl = document.CreateElement("valvivex", "SignedDataObjectProperties", "http://uri.etsi.org/01903/v1.3.2#");
            signedPropertiesEl.AppendChild(signedDataObjectPropertiestEl);

            var dataObjectFormatEl = document.CreateElement("valvivex", "DataObjectFormat", "http://uri.etsi.org/01903/v1.3.2#");
            var objectReferenceAttribute = document.CreateAttribute("ObjectReference");
            // DataObjectFormat points at the document reference id "#<id>-ref0" set in SignXml and
            // declares its content as application/xml.
            objectReferenceAttribute.Value = "#" + xadesSignedXml.Signature.Id + "-ref0";
            dataObjectFormatEl.Attributes.Append(objectReferenceAttribute);
            signedDataObjectPropertiestEl.AppendChild(dataObjectFormatEl);

            var mimeTypeEl = document.CreateElement("valvivex", "MimeType", "http://uri.etsi.org/01903/v1.3.2#");
            mimeTypeEl.InnerText = "application/xml";
            dataObjectFormatEl.AppendChild(mimeTypeEl);

            // The same QualifyingProperties element is handed over twice: wrapped in ds:Object to
            // AddXadesObject, and as the data of a DataObject with Id XadesObject added through
            // AddObject.
            xadesSignedXml.AddXadesObject(objectEl);

            #endregion

            var dataObject = new System.Security.Cryptography.Xml.DataObject
            {
                Id = "XadesObject",
                Data = qualifyingPropertiesEl.SelectNodes("."),
            };

            xadesSignedXml.AddObject(dataObject);
        }

        /// <summary>
        /// Maps the certificate's signature algorithm OID to a hash name and digest URI, covering
        /// the RSA and ECDSA cases listed. For example, "1.2.840.10045.4.3.2" gives "SHA256" with
        /// the xmlenc#sha256 URI. Any unlisted OID falls back to SHA-256.
        /// </summary>
        private static string GetHashAlgorithmName(string signatureAlgOid, out string url)
        {
            string result;
            switch (signatureAlgOid)
            {
                case "1.2.840.113549.1.1.4":
                    result = "MD5";
                    url = "http://www.w3.org/2001/04/xmldsig-more#md5";
                    break;
                case "1.2.840.113549.1.1.5":
                case "1.3.14.3.2.29":
                case "1.2.840.10045.4.1":
                    result = "SHA1";
                    url = "http://www.w3.org/2000/09/xmldsig#sha1";
                    break;
                case "1.2.840.113549.1.1.11":
                case "1.2.840.10045.4.3.2":
                    result = "SHA256";
                    url = "http://www.w3.org/2001/04/xmlenc#sha256";
                    break;
                case "1.2.840.113549.1.1.12":
                case "1.2.840.10045.4.3.3":
                    result = "SHA384";
                    url = "http://www.w3.org/2001/04/xmldsig-more#sha384";
                    break;
                case "1.2.840.113549.1.1.13":
                case "1.2.840.10045.4.3.4":
                    result = "SHA512";
                    url = "http://www.w3.org/2001/04/xmlenc#sha512";
                    break;
                default:
                    result = "SHA256";
                    url = "http://www.w3.org/2001/04/xmlenc#sha256";
                    break;
            }
            return result;
        }

        #endregion
    }

    /// <summary>
    /// Support Class for Signing.
    /// </summary>
    public class RSAPKCS1SHA256SignatureDescription : SignatureDescription
    {
        /// <summary>
        /// Names the RSA PKCS#1 with SHA-256 classes for CryptoConfig. CreateDeformatter builds the
        /// deformatter by that name, gives it the key and fixes its hash to SHA256.
        /// </summary>
        public RSAPKCS1SHA256SignatureDescription()
        {
            KeyAlgorithm = "System.Security.Cryptography.RSACryptoServiceProvider";
            DigestAlgorithm = "System.Security.Cryptography.SHA256CryptoServiceProvider";
            FormatterAlgorithm = "System.Security.Cryptography.RSAPKCS1SignatureFormatter";
            DeformatterAlgorithm = "System.Security.Cryptography.RSAPKCS1SignatureDeformatter";
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            AsymmetricSignatureDeformatter item = (AsymmetricSignatureDeformatter)CryptoConfig.CreateFromName(DeformatterAlgorithm);
            item.SetKey(key);
            item.SetHashAlgorithm("SHA256");
            return item;
        }
    }

    /// <summary>
    /// Class has the ECDsa implementation of Sha256.
    /// </summary>
    public sealed class EcdsaSha256SignatureDescription : SignatureDescription
    {
        /// <summary>
        /// Describes ECDSA with SHA-256 for SignedXml once registered in CryptoConfig.
        /// CreateFormatter returns an EcdsaSha256SignatureFormatter bound to the given key. The
        /// constructor also logs the digest algorithm name.
        /// </summary>
        public EcdsaSha256SignatureDescription()
        {
            KeyAlgorithm = typeof(ECDsa).FullName;
            FormatterAlgorithm = typeof(EcdsaSha256SignatureFormatter).FullName;
            DigestAlgorithm = typeof(SHA256CryptoServiceProvider).FullName;
            Logger.Result(new LoggerParams("DigestAlgorithm", DigestAlgorithm));
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            var formatter = new EcdsaSha256SignatureFormatter();
            formatter.SetKey(key);
            formatter.SetHashAlgorithm("SHA256");
            return formatter;
        }
    }

    /// <summary>
    /// ECDSA with SHA256 implementation of SignatureFormatter .
    /// </summary>
    public sealed class EcdsaSha256SignatureFormatter : AsymmetricSignatureFormatter
    {
       
	/// <summary>
	/// Set by SetKey; CreateSignature refuses to run while it is null.
	/// </summary>
	private ECDsa _key;
        public override void SetKey(AsymmetricAlgorithm key)
        {
            // Any key that is not ECDsa, null included, is rejected with ArgumentException.
            _key = key as ECDsa ?? throw new ArgumentException("Key must be ECDsa.", "key");
        }

        public override void SetHashAlgorithm(string strName)
        {
            // Nothing is stored. The check accepts any name containing SHA256 in any letter case,
            // such as "SHA256" or "sha256", and rejects the rest.
            if (strName.IndexOf("SHA256", StringComparison.OrdinalIgnoreCase) < 0)
            {
                throw new CryptographicException("Only SHA256 is supported.");
            }
        }

        public override byte[] CreateSignature(byte[] rgbHash)
        {
            if (_key == null)
            {
                throw new CryptographicException("ECDSA key is not set.");
            }
            // Signs the digest it is given directly, with no hashing here, so the caller must pass
            // a SHA-256 hash.
            return _key.SignHash(rgbHash);
        }
    }
}
