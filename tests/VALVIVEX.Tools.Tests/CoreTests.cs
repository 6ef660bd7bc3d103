using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using VALVIVEX.Tools.Certificates;
using VALVIVEX.Tools.Exceptions;
using Xunit;

namespace VALVIVEX.Tools.Tests
{
    public class BlackBoxTraceListenerTests
    {
        [Fact]
        public void AListenerWithTheSameName_IsAddedOnlyOnce()
        {
            string name = "blackbox-" + Guid.NewGuid().ToString("N");
            var first = new BlackBoxTraceListener(name);
            Trace.Listeners.Add(first);
            try
            {
                // ComStarter's constructor adds a new listener unless the collection already contains one.
                Assert.True(Trace.Listeners.Contains(new BlackBoxTraceListener(name)));
                Assert.False(Trace.Listeners.Contains(new BlackBoxTraceListener(name + "x")));
            }
            finally
            {
                Trace.Listeners.Remove(first);
            }
        }

        [Fact]
        public void AFailure_WritesTheLastTracedLinesToTheFile()
        {
            var listener = new BlackBoxTraceListener("blackbox-" + Guid.NewGuid().ToString("N"));
            try
            {
                for (int i = 0; i < BlackBoxTraceListener.Capacity + 5; i++)
                    listener.WriteLine("line " + i);
                listener.Write("partial ");
                listener.WriteLine("end");
                listener.Fail("boom", null);

                string[] lines = File.ReadAllLines(listener.FilePath);
                Assert.Equal(BlackBoxTraceListener.Capacity, lines.Length);
                Assert.EndsWith("|line 7", lines[0]);
                Assert.EndsWith("|partial end", lines[lines.Length - 2]);
                Assert.Contains("boom", lines[lines.Length - 1]);
            }
            finally
            {
                File.Delete(listener.FilePath);
            }
        }
    }

    public class UserExceptionTests
    {
        [Fact]
        public void HelpSettings_SurviveSerialization()
        {
            var ex = new UserException("Chyba", new ArgumentException("inner"), "topic-42") { HelpLink = "help.chm", HelpCommand = HelpNavigator.Topic };

            var formatter = new BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, ex);
            stream.Position = 0;
            var copy = (UserException)formatter.Deserialize(stream);

            Assert.Equal("Chyba", copy.Message);
            Assert.Equal("topic-42", copy.HelpParam);
            Assert.Equal(HelpNavigator.Topic, copy.HelpCommand);
            Assert.Equal("help.chm", copy.HelpLink);
            Assert.IsType<ArgumentException>(copy.InnerException);
        }

        [Fact]
        public void UserCancelledException_IsAUserException()
        {
            Assert.IsAssignableFrom<UserException>(new UserCancelledException());
        }
    }

    public class CertificateTests
    {
        private static X509Certificate2 LoadTestCertificate() =>
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test-signer.cer"));

        [Fact]
        public void Certificate_DescribesTheX509Certificate()
        {
            var certificate = new Certificate(LoadTestCertificate());

            Assert.Equal("Test Signer", certificate.SubjectCN);
            Assert.Equal("Test Signer", certificate.IssuerCN);
            Assert.Equal("1A2B3C4D5E", certificate.SerialNumber);
            Assert.Contains("DigitalSignature", certificate.KeyUsage);
            Assert.Contains("NonRepudiation", certificate.KeyUsage);
            Assert.True(certificate.EnhancedKeyUsage.Contains("Client Authentication") || certificate.EnhancedKeyUsage.Contains("1.3.6.1.5.5.7.3.2"),
                certificate.EnhancedKeyUsage);
            Assert.False(certificate.HasPrivateKey);
            Assert.Same(certificate.InnerCertificate, ((ICertificate2)certificate).Certificate);
        }

        [Fact]
        public void Certificate_IsFoundByIssuerAndSerialNumber()
        {
            var x509 = LoadTestCertificate();
            var certificate = new Certificate(x509);

            Assert.True(certificate.Equals(new CertificateInfo(x509.Issuer.ToUpperInvariant(), "1a2b3c4d5e")));
            Assert.True(certificate.Equals(certificate.CertificateInfo));
            Assert.True(certificate.Equals(new X509Certificate(x509.RawData)));
            Assert.False(certificate.Equals(new CertificateInfo(x509.Issuer, "1A2B3C4D5F")));
            Assert.False(certificate.Equals(x509.Issuer));

            var collection = new CertificateCollection { certificate };
            collection.Sort = "SubjectCN DESC";
            Assert.Same(certificate, collection[0]);
        }
    }
}
