using System;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    [Collection("server")]
    public class RecordTests
    {
        const string Eic = "CZ683555118";
        readonly ServerFixture server;
        public RecordTests(ServerFixture server) { this.server = server; server.EnsureSigningRule(Eic); }

        TrzbaType SentSale()
        {
            var sale = ServerFixture.NewSale(Eic);
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));
            server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));
            return sale;
        }

        [Fact]
        public void LoadTrzbaRecords_FiltersByCashDeskAndState_AndCountsAlike()
        {
            var sale = SentSale();
            var filter = new TrzbaFilterType { eic_popl = Eic, id_jednotky = sale.id_jednotky, id_pokl = sale.id_pokl, Closed = true };
            var record = Assert.Single(server.Call("clerk", c => c.LoadTrzbaRecords(ServerFixture.Context(), filter)));
            Assert.Equal(sale.GUID, record.GUID);
            Assert.Equal("clerk", record.AuthUser);
            Assert.Equal("pc-test", record.ClientMachineName);
            Assert.Equal(1, server.Call("clerk", c => c.LoadTrzbaRecordsCount(ServerFixture.Context(), filter)));

            filter.Closed = false;
            Assert.Empty(server.Call("clerk", c => c.LoadTrzbaRecords(ServerFixture.Context(), filter)));
        }

        [Fact]
        public void LookUpLists_GiveTheDistinctValuesOfTheRecords()
        {
            var sale = SentSale();
            Assert.Contains(Eic, server.Call("clerk", c => c.LoadEic(ServerFixture.Context())));
            Assert.Contains("clerk", server.Call("clerk", c => c.LoadAuthUser(ServerFixture.Context())));
            Assert.Contains(sale.id_jednotky, server.Call("clerk", c => c.LoadIdJednotky(ServerFixture.Context(), Eic)));
            Assert.Equal(new[] { sale.id_pokl }, server.Call("clerk", c => c.LoadIdPokl(ServerFixture.Context(), Eic, sale.id_jednotky)));
        }

        [Fact]
        public void ASaleWithPok_CanBeNeitherDeletedNorRequeued_ButClosed()
        {
            var sale = SentSale();
            Assert.Contains("nelze smazat", Assert.ThrowsAny<FaultException>(() => server.Call("clerk", c => c.DeleteTrzbaRecord(ServerFixture.Context(), sale.GUID))).Message);
            Assert.Contains("nelze poslat se stejným GUID znovu", Assert.ThrowsAny<FaultException>(() => server.Call("clerk", c => c.ReQueueTrzba(ServerFixture.Context(), sale.GUID))).Message);
            server.Call("clerk", c => c.SetTrzbaRecordClosed(ServerFixture.Context(), sale.GUID));
        }

        [Fact]
        public void ASuspendedSale_IsRequeuedSentAgain_ClosedOrDeleted()
        {
            var sale = ServerFixture.NewSale(Eic);
            sale.overeni = true; // the portal answers code 0: the sale is suspended without a PoK
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));
            Assert.True(server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30)).IsSuspended);

            server.Call("clerk", c => c.ReQueueTrzba(ServerFixture.Context(), sale.GUID));
            server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));
            var attempts = server.Call("clerk", c => c.LoadZpravaRecords(ServerFixture.Context(), sale.GUID));
            Assert.Equal(2, attempts.Length);
            Assert.Single(attempts, a => !a.prvni_zaslani);

            server.Call("clerk", c => c.SetTrzbaRecordClosed(ServerFixture.Context(), sale.GUID));
            Assert.True(Assert.Single(server.Call("clerk", c => c.LoadTrzbaRecordsByGuids(ServerFixture.Context(), new[] { sale.GUID }))).Closed);

            server.Call("clerk", c => c.DeleteTrzbaRecord(ServerFixture.Context(), sale.GUID));
            Assert.Empty(server.Call("clerk", c => c.LoadTrzbaRecordsByGuids(ServerFixture.Context(), new[] { sale.GUID })));
        }
    }
}
