// The translation of 004's sale filter into the WHERE clause and parameters of 007's queries, and what it selects
// on the real Firebird server.
using System;
using System.Linq;
using ETrzbyServer.Persistence;
using FirebirdSql.Data.FirebirdClient;
using Xunit;

namespace ETrzbyFirebirdPersistor.Tests
{
    public class FilterTests
    {
        static string Where(DbTrzbaFilter filter) => new DbTrzbaFilterHelper(filter).CreateWhereClause();

        static string[] Parameters(DbTrzbaFilter filter)
        {
            var cmd = new FbCommand();
            new DbTrzbaFilterHelper(filter).CreateSqlParameters(cmd);
            return cmd.Parameters.Cast<FbParameter>().Select(p => p.ParameterName).ToArray();
        }

        [Fact]
        public void EmptyFilter_GivesNoWhereClause()
        {
            Assert.Null(Where(new DbTrzbaFilter()));
            Assert.Empty(Parameters(new DbTrzbaFilter()));
        }

        [Fact]
        public void EachFilledField_IsOneConditionJoinedByAnd_WithItsParameter()
        {
            var filter = new DbTrzbaFilter
            {
                GUID = Guid.NewGuid(), eic_popl = "CZ1212121218", id_jednotky = 7, id_pokl = "P1", porad_cis = "A-1",
                dat_trzby_od = new DateTime(2026, 1, 1), dat_trzby_do = new DateTime(2026, 2, 1), pok = "x", AuthUser = "NOV", Closed = false, Suspended = true,
            };
            var conditions = Where(filter).Substring("WHERE ".Length).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.StartsWith("AND ") ? c.Substring(4) : c).ToArray();
            Assert.Equal(new[]
            {
                "GUID=@GUID", "eic_popl=@eic_popl", "id_jednotky=@id_jednotky", "id_pokl=@id_pokl", "porad_cis=@porad_cis",
                "dat_trzby>=@dat_trzby_od", "dat_trzby<@dat_trzby_do", "pok=@pok", "AuthUser=@AuthUser", "Closed=@Closed", "Suspended=@Suspended",
            }, conditions);
            Assert.Equal(conditions.Select(c => c.Substring(c.IndexOf('@'))), Parameters(filter));
        }

        [Fact]
        public void SameFromAndTo_IsOneInstant_AndEmptyStringsAreNoCondition()
        {
            var at = new DateTime(2026, 1, 1, 10, 0, 0);
            var filter = new DbTrzbaFilter { dat_trzby_od = at, dat_trzby_do = at, eic_popl = "", id_pokl = "" };
            Assert.Equal("WHERE dat_trzby=@dat_trzby_od" + Environment.NewLine, Where(filter));
            Assert.Equal(new[] { "@dat_trzby_od" }, Parameters(filter));
        }

        [Fact]
        public void DateRangeAndFlags_SelectTheRightSales_OnTheServer()
        {
            IPersistor persistor = new Persistor();
            var tenant = FirebirdServer.Tenant();
            string desk = "F-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var day = new DateTime(2026, 3, 1);
            // suspended, so that the service's start-up resend leaves them alone
            DbTrzbaRecord Sale(int hour, bool closed) => new DbTrzbaRecord
            {
                eic_popl = "CZ1212121218", id_jednotky = 9, id_pokl = desk, porad_cis = desk + "-" + hour, dat_trzby = day.AddHours(hour),
                celk_trzba = 10.5m, Closed = closed, Suspended = true, AuthUser = FirebirdServer.User, ClientMachineName = "pc-test",
            };
            var early = Sale(8, closed: true);
            var noon = Sale(12, closed: false);
            var late = Sale(18, closed: false);
            foreach (var sale in new[] { early, noon, late })
                persistor.SaveTrzbaRecord(tenant, sale, null);

            var range = persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { id_pokl = desk, dat_trzby_od = day.AddHours(8), dat_trzby_do = day.AddHours(18) }, null);
            Assert.Equal(new[] { early.GUID, noon.GUID }, range.OrderBy(r => r.dat_trzby).Select(r => r.GUID));
            var open = persistor.LoadTrzbaRecords(tenant, new DbTrzbaFilter { id_pokl = desk, Closed = false }, null);
            Assert.Equal(new[] { noon.GUID, late.GUID }, open.OrderBy(r => r.dat_trzby).Select(r => r.GUID));
            Assert.Equal(1, persistor.LoadTrzbaRecordsCount(tenant, new DbTrzbaFilter { id_pokl = desk, dat_trzby_od = day.AddHours(12), dat_trzby_do = day.AddHours(12) }, null));
        }
    }
}
