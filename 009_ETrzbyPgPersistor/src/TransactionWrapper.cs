using Npgsql;
using System;

namespace ETrzbyPgPersistor
{
    /// <summary>
    /// Wrapper for database transactions that optionally supports database connection creation and begining of a transaction.
    /// </summary>
    public sealed class TransactionWrapper : IDisposable
    {
        private bool _disposed;

        TransactionWrapper(NpgsqlTransaction transaction, bool owningTransactionAndConnection)
        {
            this.InnerTransaction = transaction ?? throw new System.ArgumentNullException(nameof(transaction));
            this.Connection = transaction.Connection ?? throw new System.ArgumentNullException("transaction.Connection");
            this.OwningTransactionAndConnection = owningTransactionAndConnection;
        }

        /// <summary>
        /// Returns inner transaction.
        /// </summary>
        public NpgsqlTransaction InnerTransaction { get; }

        /// <summary>
        /// Returns if transaction wrapper is owning the transaction and connection (and should dispose them and commit / rollback the transaction).
        /// </summary>
        public bool OwningTransactionAndConnection { get; }

        /// <summary>
        /// Returns DB connection of the transaction.
        /// </summary>
        public NpgsqlConnection Connection { get; }

        /// <summary>
        /// Disposes the wrapper and if needed it disposes the transaction and connection.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;

                if (this.OwningTransactionAndConnection)
                {
                    // Just in case something goes wrong disposing the transaction
                    try
                    {
                        this.InnerTransaction.Dispose();
                    }
                    // Always dispose the connection
                    finally
                    {
                        this.Connection.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Commits the transaction if we own it.
        /// </summary>
        public void Commit()
        {
            ThrowIfDisposed();

            if (this.OwningTransactionAndConnection)
            {
                this.InnerTransaction.Commit();
            }
        }

        /// <summary>
        /// Rollsbacks the transaction in all cases. It is useful to call it always even when transaction is not owned to remove the transaction from the database.
        /// </summary>
        public void Rollback()
        {
            ThrowIfDisposed();
            this.InnerTransaction.Rollback();
        }

        /// <summary>
        /// Creates new command with specific sql string using the transaction and connection.
        /// </summary>
        /// <param name="sql">SQL query to be executed by the command.</param>
        /// <returns>New instance of <see cref="NpgsqlCommand"/>.</returns>
        public NpgsqlCommand CreateCommand(string sql)
        {
            ThrowIfDisposed();
            return new NpgsqlCommand(sql, this.Connection, this.InnerTransaction);
        }

        void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new System.ObjectDisposedException(nameof(TransactionWrapper));
            }
        }

        public static implicit operator NpgsqlTransaction(TransactionWrapper tw)
        {
            tw?.ThrowIfDisposed();
            return tw?.InnerTransaction;
        }

        /// <summary>
        /// Behaves similarly as <see cref="NpgsqlConnection.BeginTransaction"/>, but offers possibility to reuse existing transaction beign provided in the state arugment.
        /// Like this, DAO layer is able to start or reuse a database transaction passed as the state argument.
        /// This will work as long as the passed transaction is not a competing one (that would influence the transaction isolation).
        /// </summary>
        /// <remarks>
        /// DAO should always use this method instead of <see cref="NpgsqlConnection.BeginTransaction"/> method.
        /// </remarks>
        /// <param name="connectionString">Connection string used of no transaction is given in state argument.</param>
        /// <param name="state">Either a transaction to reuse or null is expected.</param>
        /// <returns>Begining of a new transaction or a wrapper around an exsting transaction.</returns>
        /// <exception cref="ArgumentException">Thrown whan <paramref name="state"/> is not <see cref="NpgsqlTransaction"/> or <paramref name="connectionString"/> is not specified if the <paramref name="state"/> is missing.</exception>
        public static TransactionWrapper BeginTransaction(string connectionString, object state)
        {
            if (state is TransactionWrapper transaction)
            {
                transaction.ThrowIfDisposed();
                return new TransactionWrapper(transaction.InnerTransaction, false);
            }
            else if (state is NpgsqlTransaction trans)
            {
                return new TransactionWrapper(trans, false);
            }
            else if (state == null)
            {
                if (string.IsNullOrWhiteSpace(connectionString))
                    throw new ArgumentException($"'{nameof(connectionString)}' cannot be null or whitespace when state is not specified.", nameof(connectionString));

                NpgsqlConnection connection = null;
                try
                {
                    connection = new NpgsqlConnection(connectionString);
                    connection.Open();

                    var newTransaction = connection.BeginTransaction();

                    return new TransactionWrapper(newTransaction, true);
                }
                catch
                {
                    try
                    {
                        connection?.Dispose();
                    }
                    catch { }

                    throw;
                }
            }
            else
            {
                throw new ArgumentException($"Invalid argument type '{state.GetType().FullName}'", nameof(state));
            }
        }
    }

}
