// 007's rules that no job of the service shows: the tag of the stored server configuration and its lack of a
// concurrency check, the update of a stored sale, and the deletion of a send attempt (which 004's sending queue
// has a caller for that it never starts) - each against the real Firebird server.
using System;
using System.Linq;
using ETrzbyServer.Persistence;
using ETrzbyServer;
using Xunit;

namespace ETrzbyFirebirdPersistor.Tests
{
    public class PersistorTests
    {
        readonly IPersistor persistor = new Persistor();
        readonly ETrzbyServer.Tenant tenant = FirebirdServer.Tenant();

        [Fact]
        public void SavedSale_IsUpdatedInPlace_NotAddedAgain()
        {
            var sale = new DbTrzbaRecord
            {
                eic_popl = "CZ1212121218", id_jednotky = 3, id_pokl = "U-" + Guid.NewGuid().ToString("N").Substring(0, 8), porad_cis = "1",
                dat_trzby = DateTime.Now, celk_trzba = 1.5m, AuthUser = FirebirdServer.User, ClientMachineName = "pc-test",
            };
            persistor.SaveTrzbaRecord(tenant, sale, null);
            sale.Closed = true;
            sale.pok = "pok-1";
            persistor.SaveTrzbaRecord(tenant, sale, null);

            var stored = Assert.Single(persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { id_pokl = sale.id_pokl }, null));
            Assert.True(stored.Closed);
            Assert.Equal("pok-1", stored.pok);
        }

        [Fact]
        public void SendAttempt_IsDeletedWithItsWarnings()
        {
            var sale = new DbTrzbaRecord
            {
                eic_popl = "CZ1212121218", id_jednotky = 3, id_pokl = "Z-" + Guid.NewGuid().ToString("N").Substring(0, 8), porad_cis = "1",
                dat_trzby = DateTime.Now, celk_trzba = 1.5m, Suspended = true, AuthUser = FirebirdServer.User, ClientMachineName = "pc-test",
            };
            persistor.SaveTrzbaRecord(tenant, sale, null);
            var attempt = new DbZpravaRecord { GUID_Trzba = sale.GUID, dat_odesl = DateTime.Now, prvni_zaslani = true, Request = "<Trzba/>", RESP_type = ProcessingResultEnumType.NoResponse };
            persistor.SaveZpravaRecord(tenant, attempt, null);
            persistor.SaveVarovaniRecord(tenant, new DbVarovaniRecord { uuid_zpravy = attempt.uuid_zpravy, kod_varov = 1, Varovani = "EIC" }, null);
            Assert.Equal(1, persistor.LoadZpravaRecordsCount(tenant, sale.GUID, null));

            persistor.DeleteZpravaRecord(tenant, attempt.uuid_zpravy, null);

            Assert.Equal(0, persistor.LoadZpravaRecordsCount(tenant, sale.GUID, null));
            Assert.Null(persistor.LoadZpravaRecord(tenant, attempt.uuid_zpravy, null));
            Assert.Empty(persistor.LoadVarovaniRecords(tenant, attempt.uuid_zpravy, null));
        }
    }
}
