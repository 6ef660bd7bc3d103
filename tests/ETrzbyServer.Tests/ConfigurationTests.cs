using System;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    [Collection("server")]
    public class ConfigurationTests
    {
        const string Eic = "CZ683555118";
        readonly ServerFixture server;
        public ConfigurationTests(ServerFixture server) { this.server = server; server.EnsureSigningRule(Eic); }

        [Fact]
        public void SetServerConfiguration_WithAStaleTag_IsRefused()
        {
            var first = server.Call("admin", c => c.GetServerConfiguration(ServerFixture.Context()));
            var second = server.Call("admin", c => c.GetServerConfiguration(ServerFixture.Context()));
            var rule = first.CertificateRules.Single(r => r.eic_popl == Eic);
            Assert.True(rule.Certificate.Exists);
            Assert.True(rule.Certificate.HasPrivateKey);

            server.Call("admin", c => c.SetServerConfiguration(ServerFixture.Context(), first));
            var fault = Assert.ThrowsAny<FaultException>(() => server.Call("admin", c => c.SetServerConfiguration(ServerFixture.Context(), second)));
            Assert.Contains("Byl porušen limit kapacity databáze", fault.Message);
        }

        [Fact]
        public void SetServerConfiguration_RefusesTwoRulesForTheSameCashDesk_AndACertificateNotImported()
        {
            var configuration = server.Call("admin", c => c.GetServerConfiguration(ServerFixture.Context()));
            var rule = configuration.CertificateRules.Single(r => r.eic_popl == Eic);
            configuration.CertificateRules = configuration.CertificateRules.Concat(new[] { rule }).ToArray();
            Assert.Contains("V databázi serveru již existuje takový záznam", Assert.ThrowsAny<FaultException>(() => server.Call("admin", c => c.SetServerConfiguration(ServerFixture.Context(), configuration))).Message);

            rule.Certificate.Thumbprint = new string('A', 40);
            configuration.CertificateRules = new[] { rule };
            Assert.Contains("was not imported by module", Assert.ThrowsAny<FaultException>(() => server.Call("admin", c => c.SetServerConfiguration(ServerFixture.Context(), configuration))).Message);
        }

        [Fact]
        public void EarliestExpiry_AndRuleStatus_FollowTheRuleOfTheCashDesk()
        {
            var thumbprint = server.EnsureSigningRule(Eic);
            var certificate = Assert.Single(server.Call("admin", c => c.LoadServerCertificates(ServerFixture.Context(), new CertificateFilterType { Thumbprint = thumbprint })));

            var expiry = server.Call("clerk", c => c.GetEarliestCertificateExpirationTime(ServerFixture.Context(), Eic, 7, "P1"));
            Assert.Equal(certificate.NotAfter, expiry.Value, TimeSpan.FromSeconds(1));

            var status = server.Call("clerk", c => c.GetCertificateRuleStatus(ServerFixture.Context(), Eic, 7, "P1"));
            Assert.True(status.RuleExists && status.CertificateExists && status.CertificateHasPrivateKey);

            var none = server.Call("clerk", c => c.GetCertificateRuleStatus(ServerFixture.Context(), "CZ99999999", 7, "P1"));
            Assert.False(none.RuleExists);
        }

        [Fact]
        public void ImportCertificate_RefusesAWrongPassword()
        {
            var pfx = TestCertificates.CreatePkcs12("CZ1212121219", "right");
            Assert.ThrowsAny<FaultException>(() => server.Call("admin", c => c.ImportCertificate(ServerFixture.Context(), pfx, TestCertificates.ObfuscatePassword("wrong"))));
            Assert.Contains("Certifikát musí mít heslo", Assert.ThrowsAny<FaultException>(() => server.Call("admin", c => c.ImportCertificate(ServerFixture.Context(), pfx, ""))).Message);
        }
    }
}
