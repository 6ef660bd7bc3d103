using System;
using System.Data;
using System.Reflection;
using Dialog;
using Npgsql;
using Xunit;

namespace dialogfrmtools.Tests
{
    // Needs the PostgreSQL database that .ci/run makes (role and database rtgtonika, 022_dialogfrmtools/sql/worklist.sql);
    // RTGTONIKA_PG_CONNECTION overrides the connection string.
    public class WorklistTests
    {
        static readonly string ConnectionString = Environment.GetEnvironmentVariable("RTGTONIKA_PG_CONNECTION")
            ?? "Host=127.0.0.1;Port=5432;Username=rtgtonika;Password=rtgtonika;Database=rtgtonika";

        // The connector loads "Npgsql, Version=0.7.0.0, ..., Custom=null" by name and falls back to the Npgsql beside it
        // when that is not found. The test host's assembly resolvers (which the native host has not) cannot parse that
        // name and throw instead, so they are set aside while the connection opens.
        static RtgTonikaConnector Open()
        {
            return Open(new RtgTonikaConnector(), ConnectionString);
        }

        static RtgTonikaConnector Open(RtgTonikaConnector connector, string connectionString)
        {
            var field = typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
            var resolvers = field.GetValue(AppDomain.CurrentDomain);
            field.SetValue(AppDomain.CurrentDomain, null);
            try
            {
                connector.Open(connectionString);
                return connector;
            }
            finally
            {
                field.SetValue(AppDomain.CurrentDomain, resolvers);
            }
        }

        static object[] Row(string idWl)
        {
            using (var c = new NpgsqlConnection(ConnectionString))
            {
                c.Open();
                using (var cmd = new NpgsqlCommand("SELECT \"PatientID\", \"PatientName\", \"Modality\", \"Note\" FROM \"public\".\"WorkList\" WHERE \"idWL\" = @id", c))
                {
                    cmd.Parameters.AddWithValue("id", idWl);
                    using (var r = cmd.ExecuteReader())
                    {
                        if (!r.Read()) return null;
                        var values = new object[4];
                        r.GetValues(values);
                        return values;
                    }
                }
            }
        }

        [Fact]
        public void InsertSetAndKill_AndADuplicateIsRefused()
        {
            string id = "T-" + Guid.NewGuid().ToString("N");
            var connector = Open();
            try
            {
                connector.InsertPacient(id, "PatientID|PatientName", "P-1", "Nováková Jana 'O\"", null, null, null, null, null, null, null, null);
                Assert.Equal(new object[] { "P-1", "Nováková Jana 'O\"", DBNull.Value, DBNull.Value }, Row(id));

                var duplicate = Assert.Throws<InvalidOperationException>(() =>
                    connector.InsertPacient(id, "Note", "again", null, null, null, null, null, null, null, null, null));
                Assert.Contains("23505", duplicate.Message);

                // An update pairs each column with its value, the first pair being the key.
                connector.SetPacient("idWL|Modality|PatientName", id, "CR", "Nová Jana", null, null, null, null, null, null, null);
                Assert.Equal(new object[] { "P-1", "Nová Jana", "CR", DBNull.Value }, Row(id));

                Assert.Equal(1, connector.KillPacient(id));
                Assert.Null(Row(id));
                Assert.Equal(0, connector.KillPacient(id));

                // An upsert of a key not there inserts all its pairs.
                connector.SetPacient("idWL|Note|PatientID", id, "new", "P-2", null, null, null, null, null, null, null);
                Assert.Equal(new object[] { "P-2", DBNull.Value, DBNull.Value, "new" }, Row(id));
                Assert.Equal(1, connector.KillPacient(id));
            }
            finally
            {
                connector.KillPacient(id);
                connector.Dispose();
            }
        }

        [Fact]
        public void Errors_CarryTheConnectorsCodes()
        {
            Assert.Equal(unchecked((int)0x80040002), Assert.Throws<ApplicationErrNoException>(() => new RtgTonikaConnector().KillPacient("x")).ErrorCode);
            var connector = Open();
            try
            {
                Assert.Equal(unchecked((int)0x80040002), Assert.Throws<ApplicationErrNoException>(() => connector.Open(ConnectionString)).ErrorCode);
                Assert.Equal(unchecked((int)0x80040001), Assert.Throws<ApplicationErrNoException>(() =>
                    connector.SetPacientInternal(new[] { "PatientID" }, new[] { "P" })).ErrorCode);
                Assert.Equal(unchecked((int)0x80040004), Assert.Throws<ApplicationErrNoException>(() =>
                    connector.InsertPacient("x", "NoSuchColumn", "v", null, null, null, null, null, null, null, null, null)).ErrorCode);
            }
            finally
            {
                connector.Dispose();
            }

            // A failed Open (no such database) leaves the connector closed, so the next Open connects.
            connector = new RtgTonikaConnector();
            try
            {
                var missing = new NpgsqlConnectionStringBuilder(ConnectionString) { Database = "rtgtonika_missing" }.ToString();
                Assert.Equal(unchecked((int)0x80040004), Assert.Throws<ApplicationErrNoException>(() => Open(connector, missing)).ErrorCode);
                Assert.Equal(0, Open(connector, ConnectionString).KillPacient("T-none"));
            }
            finally
            {
                connector.Dispose();
            }
        }
    }
}
