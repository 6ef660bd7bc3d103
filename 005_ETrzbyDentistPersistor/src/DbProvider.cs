/*
 * Supplies small conversion helpers for ADO.NET parameters and values, and ATransaction, a wrapper
 * that lets work either start its own connection and transaction or join one the caller already
 * holds. BeginTransaction picks the mode from the state object: null opens a new connection that
 * the wrapper owns, while an ATransaction or SqlTransaction is wrapped without ownership. Only an
 * owning wrapper commits and disposes, leaving the outer transaction to its owner, whereas
 * Rollback acts on the shared transaction in either mode.
 */
using ETrzbyServer;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ETrzbyDentistPersistor
{
    internal static class Helper
    {
        /// <summary>
        /// Maps null and empty strings to DBNull so they can be used as SQL parameter values.
        /// </summary>
        public static object DbNullIfNullOrEmpty(this string source)
        {
            return string.IsNullOrEmpty(source) ? (object)DBNull.Value : source;
        }

        public static object NullIfDbNull(this object source)
        {
            return source is DBNull ? null : source;
        }

        public static DateTime StripMilliseconds(this DateTime dt)
        {
            // Integer division drops the sub-second ticks, so 10:15:30.789 becomes 10:15:30.000;
            // the result is always marked Local whatever the input's Kind.
            return new DateTime(TimeSpan.TicksPerSecond * (dt.Ticks / TimeSpan.TicksPerSecond), DateTimeKind.Local);
        }

        public static SqlParameter AddWithValue(this List<SqlParameter> list, string parameterName, object value)
        {
            SqlParameter parameter = new SqlParameter(parameterName, value);
            list.Add(parameter);
            return parameter;
        }
    }

    public sealed class ATransaction : IDisposable
    {
        private bool _disposed;
        private ATransaction(System.Data.SqlClient.SqlTransaction transaction, bool owningTransactionAndConnection)
        {
            this.InnerTransaction = transaction ?? throw new ArgumentNullException("transaction");
            // A transaction already committed or rolled back has a null Connection, so it cannot
            // be wrapped.
            this.Connection = transaction.Connection ?? throw new ArgumentNullException("transaction.Connection");
            this.OwningTransactionAndConnection = owningTransactionAndConnection;
        }
        public SqlTransaction InnerTransaction { get; }
        public bool OwningTransactionAndConnection { get; }
        public SqlConnection Connection { get; }
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                // A non-owning wrapper only marks itself disposed and leaves the shared
                // transaction and connection open for their owner.
                if (OwningTransactionAndConnection)
                {
                    try
                    {
                        // Disposing the connection in finally releases it even when disposing the
                        // transaction throws.
                        InnerTransaction.Dispose();
                    }
                    finally
                    {
                        Connection.Dispose(); // Must be in finally!!!
                    }
                }
            }
        }

        public void Commit()
        {
            this.ThrowIfDisposed();
            // Commit on a joined wrapper does nothing; the work becomes permanent only when the
            // owner commits.
            if (OwningTransactionAndConnection)
            {
                InnerTransaction.Commit();
            }
        }

        public void Rollback()
        {
            this.ThrowIfDisposed();
            // Rollback is not gated by ownership, so a participant can roll back the whole shared
            // transaction.
            InnerTransaction.Rollback();
        }

        public SqlCommand CreateCommand(string sql)
        {
            ThrowIfDisposed();
            return new SqlCommand(sql, this.Connection, this.InnerTransaction);
        }
        private void ThrowIfDisposed()
        {
            if (this._disposed)
            {
                throw new ObjectDisposedException("ATransaction");
            }
        }
        /// <summary>
        /// A null wrapper converts to null, and a disposed one throws.
        /// </summary>
        public static implicit operator SqlTransaction(ATransaction t)
        {
            t?.ThrowIfDisposed();
            return t?.InnerTransaction;
        }
        public static ATransaction BeginTransaction(string connectionString, object state)
        {
            if (state is ATransaction aTransaction)
            {
                aTransaction.ThrowIfDisposed();
                // Joining an ATransaction shares its inner transaction through a new non-owning
                // wrapper, so disposing the new wrapper never closes the outer one's connection.
                return new ATransaction(aTransaction.InnerTransaction, false);
            }
            SqlTransaction sqlTransaction = state as SqlTransaction;
            if (sqlTransaction != null)
            {
                return new ATransaction(sqlTransaction, false);
            }
            if (state != null)
            {
                // A state of any other type is refused rather than ignored.
                throw new ArgumentException($"Invalid argument type '{state.GetType().FullName}'", nameof(state));
            }

            // The connection string is needed only when no transaction is passed in.
            if (string.IsNullOrWhiteSpace(connectionString))
            {
                throw new ArgumentException($"'{nameof(connectionString)}' cannot be null or whitespace when state is not specified.", nameof(connectionString));
            }

            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(connectionString);
                connection.Open();
                
                return new ATransaction(connection.BeginTransaction(), true);
            }
            catch
            {
                // If Open or BeginTransaction fails, the new connection is disposed; an error from
                // that dispose is swallowed so that the original exception is the one rethrown.
                try { connection?.Dispose(); }
                catch { }
                throw;
            }
        }
    }
}
