using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ECommunicationServer.Certificates;
using Xunit;

namespace ECommunicationServer.Tests
{
	public class CertificateDescriptorTests
	{
		static X509Certificate2 Load(string name)
		{
			return new X509Certificate2(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name)));
		}

		[Fact]
		public void Describe_ValidClientCertificate_IsUsableForClientAuthenticationAndNotExpired()
		{
			X509Certificate2 cert = Load("client-auth.cer");

			CertificateDescriptor d = new CertificateDescriptor(cert);

			Assert.Equal("Test Client", d.SubjectCN);
			Assert.Equal("Test Client", d.IssuerCN);
			Assert.Equal(cert.SerialNumber, d.SerialNumber);
			Assert.Equal(cert.Thumbprint, d.Thumbprint);
			Assert.Contains("KeyEncipherment", d.KeyUsage);
			Assert.False(string.IsNullOrEmpty(d.EnhancedKeyUsage));
			Assert.True(d.UsableForClientAuthentication);
			Assert.False(d.IsExpired);
			Assert.Same(cert, d.Certificate);
		}

		[Fact]
		public void Describe_ExpiredServerCertificate_IsExpiredAndNotUsableForClientAuthentication()
		{
			CertificateDescriptor d = new CertificateDescriptor(new VALVIVEX.Tools.Certificates.Certificate(Load("expired-server.cer")));

			Assert.True(d.IsExpired);
			Assert.False(d.UsableForClientAuthentication);
		}

		[Fact]
		public void Equals_MatchesIssuerAndSerialNumberOfDescriptorsAndCertificates()
		{
			X509Certificate2 client = Load("client-auth.cer");
			CertificateDescriptor a = new CertificateDescriptor(client);
			CertificateDescriptor b = new CertificateDescriptor(Load("client-auth.cer"));
			CertificateDescriptor other = new CertificateDescriptor(Load("expired-server.cer"));

			Assert.True(a.Equals(b));
			Assert.Equal(a.GetHashCode(), b.GetHashCode());
			Assert.True(a.Equals(client));
			Assert.False(a.Equals(other));
			Assert.False(a.Equals(Load("expired-server.cer")));
			Assert.False(a.Equals("not a certificate"));
		}
	}
}
