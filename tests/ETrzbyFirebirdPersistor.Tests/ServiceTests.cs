// The jobs of 007 (storage) and 001 (sign-in) as the program runs them: SOAP calls to 019's running service for the
// Firebird tenant, which 004 hands to the plug-ins that the shipped configuration names for the GALNOBEX AIS.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ETrzbyServer;
using ETrzbyServer.Persistence;
using Xunit;

namespace ETrzbyFirebirdPersistor.Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        const string Eic = "CZ1212121218";
        readonly ServiceFixture server;
        public ServiceTests(ServiceFixture server) { this.server = server; server.EnsureSigningRule(Eic); }

        ProcessingResultType Send(TrzbaType sale)
        {
            server.Call(c => c.QueueTrzba(ServiceFixture.Context(), sale));
            return server.Call(c => c.GetTrzbaResult(ServiceFixture.Context(), sale.GUID, 30));
        }

        [Fact]
        public void SignIn_TakesAnActiveAisUserWithHisFirebirdPassword_AndRefusesAWrongOneOrAnInactiveUser()
        {
            Assert.Contains("GALNOBEX", server.Call(c => c.Test(ServiceFixture.Context(), "ping")));
            foreach (var (user, password) in new[] { (FirebirdServer.User, "wrong"), (FirebirdServer.InactiveUser, FirebirdServer.InactivePassword), ("XYZ", "xyz") })
            {
                var fault = Assert.ThrowsAny<FaultException>(() => server.Call(c => c.Test(ServiceFixture.Context(), "ping"), user, password));
                Assert.Contains("Odmítl mě přístup ke službě", fault.Message);
            }
        }

        [Fact]
        public void Sale_IsSavedSentAndClosed_ThenLoadedByGuidByFilterAndCounted()
        {
            var sale = ServiceFixture.NewSale(Eic);
            var result = Send(sale);
            Assert.True(result.ResultType == ProcessingResultEnumType.PokReceived, result.ResultType + ": " + result.ExceptionMessage);
            Assert.True(result.IsClosed);

            var record = Assert.Single(server.Call(c => c.LoadTrzbaRecordsByGuids(ServiceFixture.Context(), new[] { sale.GUID })));
            Assert.Equal(result.SuccessResponse.pok, record.pok);
            Assert.Equal(123.46m, record.celk_trzba);
            Assert.Equal(FirebirdServer.User, record.AuthUser);
            Assert.Equal("pc-test", record.ClientMachineName);

            var filter = new TrzbaFilterType { eic_popl = Eic, id_jednotky = sale.id_jednotky, id_pokl = sale.id_pokl, Closed = true };
            Assert.Equal(sale.GUID, Assert.Single(server.Call(c => c.LoadTrzbaRecords(ServiceFixture.Context(), filter))).GUID);
            Assert.Equal(1, server.Call(c => c.LoadTrzbaRecordsCount(ServiceFixture.Context(), filter)));
            filter.Closed = false;
            Assert.Equal(0, server.Call(c => c.LoadTrzbaRecordsCount(ServiceFixture.Context(), filter)));
        }

        [Fact]
        public void Sale_WithTheSameGuidOrCashDeskTime_IsRefused_BecauseTheCountIsRead()
        {
            var sale = ServiceFixture.NewSale(Eic);
            server.Call(c => c.QueueTrzba(ServiceFixture.Context(), sale));

            Assert.Contains("Požadavek s tímto GUID už byl dříve poslán",
                Assert.ThrowsAny<FaultException>(() => server.Call(c => c.QueueTrzba(ServiceFixture.Context(), sale))).Message);
            var sameTime = ServiceFixture.NewSale(Eic);
            sameTime.id_jednotky = sale.id_jednotky; sameTime.id_pokl = sale.id_pokl; sameTime.dat_trzby = sale.dat_trzby;
            Assert.Equal("TRZBA_UNIQUE_VIOLATION",
                Assert.ThrowsAny<FaultException>(() => server.Call(c => c.QueueTrzba(ServiceFixture.Context(), sameTime))).Code.Name);
        }

        [Fact]
        public void SendAttempt_AndThePortalsWarning_AreStored_AndGoWithTheDeletedSale()
        {
            const string mandated = "CZ1212121226";
            server.EnsureSigningRule(mandated, certificateEic: "CZ1212121234");
            var sale = ServiceFixture.NewSale(mandated);
            sale.overeni = true;
            var result = Send(sale);
            Assert.Equal(ProcessingResultEnumType.PortalErrorReceived, result.ResultType);
            Assert.True(result.IsSuspended);

            var attempt = Assert.Single(server.Call(c => c.LoadZpravaRecords(ServiceFixture.Context(), sale.GUID)));
            Assert.True(attempt.prvni_zaslani);
            var detail = server.Call(c => c.LoadZpravaRecord(ServiceFixture.Context(), attempt.uuid_zpravy));
            Assert.Contains("BinarySecurityToken", detail.Request);
            Assert.Equal(0, detail.RESP_kod);
            Assert.Equal(1, Assert.Single(detail.Varovani).kod_varov);

            server.Call(c => c.DeleteTrzbaRecord(ServiceFixture.Context(), sale.GUID));
            Assert.Empty(server.Call(c => c.LoadTrzbaRecordsByGuids(ServiceFixture.Context(), new[] { sale.GUID })));
            Assert.Empty(new Persistor().LoadVarovaniRecords(FirebirdServer.Tenant(), attempt.uuid_zpravy, null));
        }

        [Fact]
        public void CertificateRegister_AndRules_AreStored_WithTheCountTag()
        {
            var thumbprint = server.EnsureSigningRule(Eic);
            var certificate = Assert.Single(server.Call(c => c.LoadServerCertificates(ServiceFixture.Context(), new CertificateFilterType { Thumbprint = thumbprint })));
            Assert.True(certificate.HasPrivateKey);

            var configuration = server.Call(c => c.GetServerConfiguration(ServiceFixture.Context()));
            var rule = configuration.CertificateRules.Single(r => r.eic_popl == Eic);
            Assert.Equal(thumbprint, rule.Certificate.Thumbprint);
            Assert.True(rule.Certificate.Exists);
            Assert.Equal($"Count={configuration.CertificateRules.Length};MaxTS=0", configuration.Tag);
        }

        [Fact]
        public void ServerConfiguration_WithAStaleTag_IsSaved_ForTheFirebirdStorageChecksNoConcurrency()
        {
            var first = server.Call(c => c.GetServerConfiguration(ServiceFixture.Context()));
            var second = server.Call(c => c.GetServerConfiguration(ServiceFixture.Context()));

            server.Call(c => c.SetServerConfiguration(ServiceFixture.Context(), first));
            server.Call(c => c.SetServerConfiguration(ServiceFixture.Context(), second));

            Assert.Equal(second.Tag, server.Call(c => c.GetServerConfiguration(ServiceFixture.Context())).Tag);
        }

        [Fact]
        public void LookUpLists_GiveTheDistinctValuesOfTheStoredSales()
        {
            var sale = ServiceFixture.NewSale(Eic);
            Send(sale);

            Assert.Contains(FirebirdServer.User, server.Call(c => c.LoadAuthUser(ServiceFixture.Context())));
            Assert.Contains(Eic, server.Call(c => c.LoadEic(ServiceFixture.Context())));
            Assert.Contains(sale.id_jednotky, server.Call(c => c.LoadIdJednotky(ServiceFixture.Context(), Eic)));
            Assert.Empty(server.Call(c => c.LoadIdJednotky(ServiceFixture.Context(), "CZ99999999")));
            Assert.Equal(new[] { sale.id_pokl }, server.Call(c => c.LoadIdPokl(ServiceFixture.Context(), Eic, sale.id_jednotky)));
        }

        [Fact]
        public void Startup_ResendsTheUnclosedSalesOfTheTenantsServedBefore()
        {
            // a sale that the last run left unsent, as a crash leaves it
            var sale = ServiceFixture.NewSale(Eic);
            new Persistor().SaveTrzbaRecord(FirebirdServer.Tenant(), new DbTrzbaRecord
            {
                GUID = sale.GUID, eic_popl = sale.eic_popl, id_jednotky = sale.id_jednotky, id_pokl = sale.id_pokl, porad_cis = sale.porad_cis,
                dat_trzby = sale.dat_trzby, celk_trzba = 123.45m, UseTestPortal = true, AuthUser = FirebirdServer.User, ClientMachineName = "pc-test",
            }, null);

            // the tenants served are kept by the persistor's finalizer: calls until the runtime has collected one
            var saved = DateTime.UtcNow.AddSeconds(60);
            while (server.TenantsHistoryFile() == null && DateTime.UtcNow < saved)
                server.Call(c => c.LoadEic(ServiceFixture.Context()));
            Assert.NotNull(server.TenantsHistoryFile());

            server.Stop();
            server.Start();

            var deadline = DateTime.UtcNow.AddSeconds(30);
            TrzbaRecordType record;
            do
            {
                Thread.Sleep(500);
                record = Assert.Single(server.Call(c => c.LoadTrzbaRecordsByGuids(ServiceFixture.Context(), new[] { sale.GUID })));
            } while (!record.Closed && DateTime.UtcNow < deadline);
            Assert.True(record.Closed, server.ServiceLog);
            Assert.False(string.IsNullOrEmpty(record.pok));
        }
    }
}
