using System;
using System.Data;
using Npgsql;
using Xunit;

namespace ETrzbyPgPersistor.Tests
{
    // Runs against the PostgreSQL that .ci/run starts (role and database "etrzbypg" on 127.0.0.1);
    // ETRZBYPG_TEST_CONNECTION overrides the connection string.
    public sealed class TransactionWrapperTests : IDisposable
    {
        static readonly string ConnectionString =
            Environment.GetEnvironmentVariable("ETRZBYPG_TEST_CONNECTION")
            ?? "Host=127.0.0.1;Port=5432;Username=etrzbypg;Password=etrzbypg;Database=etrzbypg";

        readonly string _table = "tw_" + Guid.NewGuid().ToString("N");

        public TransactionWrapperTests() => Execute($"CREATE TABLE {_table} (id integer PRIMARY KEY)");

        public void Dispose() => Execute($"DROP TABLE IF EXISTS {_table}");

        static void Execute(string sql)
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            {
                conn.Open();
                using (var cmd = new NpgsqlCommand(sql, conn))
                    cmd.ExecuteNonQuery();
            }
        }

        // Rows seen from another connection, i.e. committed ones.
        long CommittedRows()
        {
            using (var conn = new NpgsqlConnection(ConnectionString))
            {
                conn.Open();
                using (var cmd = new NpgsqlCommand($"SELECT count(*) FROM {_table}", conn))
                    return (long)cmd.ExecuteScalar();
            }
        }

        void Insert(TransactionWrapper tw, int id)
        {
            using (var cmd = tw.CreateCommand($"INSERT INTO {_table} (id) VALUES (@id)"))
            {
                cmd.Parameters.AddWithValue("id", id);
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void BeginTransaction_WithoutState_OpensOwnTransaction_CommitsAndClosesConnection()
        {
            NpgsqlConnection connection;
            using (var tw = TransactionWrapper.BeginTransaction(ConnectionString, null))
            {
                connection = tw.Connection;
                Insert(tw, 1);
                Assert.Equal(0, CommittedRows());
                tw.Commit();
            }

            Assert.Equal(1, CommittedRows());
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void Rollback_OfOwnTransaction_DiscardsTheWork()
        {
            using (var tw = TransactionWrapper.BeginTransaction(ConnectionString, null))
            {
                Insert(tw, 1);
                tw.Rollback();
            }

            Assert.Equal(0, CommittedRows());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BeginTransaction_WithState_JoinsTheGivenTransactionWithoutOwningIt(bool stateIsWrapper)
        {
            using (var outer = TransactionWrapper.BeginTransaction(ConnectionString, null))
            {
                object state = stateIsWrapper ? (object)outer : (NpgsqlTransaction)outer;
                using (var inner = TransactionWrapper.BeginTransaction(null, state))
                {
                    Assert.Same(outer.InnerTransaction, inner.InnerTransaction);
                    Insert(inner, 1);
                    inner.Commit();
                }

                // The inner commit and dispose leave the outer transaction open and uncommitted.
                Assert.Equal(ConnectionState.Open, outer.Connection.State);
                Assert.Equal(0, CommittedRows());
                Insert(outer, 2);
                outer.Commit();
            }

            Assert.Equal(2, CommittedRows());
        }

        [Fact]
        public void BeginTransaction_RejectsBadArguments()
        {
            var wrongState = Assert.Throws<ArgumentException>(() => TransactionWrapper.BeginTransaction(ConnectionString, "not a transaction"));
            Assert.Equal("state", wrongState.ParamName);

            var noConnection = Assert.Throws<ArgumentException>(() => TransactionWrapper.BeginTransaction(" ", null));
            Assert.Equal("connectionString", noConnection.ParamName);

            var badLogin = new NpgsqlConnectionStringBuilder(ConnectionString) { Password = "wrong-password" }.ToString();
            Assert.ThrowsAny<NpgsqlException>(() => TransactionWrapper.BeginTransaction(badLogin, null));
        }

        [Fact]
        public void DisposedWrapper_RefusesFurtherUse()
        {
            var tw = TransactionWrapper.BeginTransaction(ConnectionString, null);
            tw.Dispose();

            Assert.Throws<ObjectDisposedException>(() => tw.CreateCommand("SELECT 1"));
            Assert.Throws<ObjectDisposedException>(() => tw.Commit());
            Assert.Throws<ObjectDisposedException>(() => tw.Rollback());
            Assert.Throws<ObjectDisposedException>(() => { NpgsqlTransaction t = tw; });
            Assert.Throws<ObjectDisposedException>(() => TransactionWrapper.BeginTransaction(ConnectionString, tw));
        }
    }
}
