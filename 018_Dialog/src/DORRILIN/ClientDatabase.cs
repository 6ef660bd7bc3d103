/*
 * Binds one database moniker to an ISqlClient so that callers can work with tables without passing
 * the moniker each time. The constructor attaches the moniker to a server URL. Each data, schema
 * and query method then forwards its arguments with the moniker put first, and returns the
 * client's result unchanged. Dispose detaches the moniker again, so calls belong between
 * construction and Dispose.
 */
using DORRILIN;

namespace DORRILIN
{
    public class ClientDatabase : ISqlClientDb
    {
        /// <summary>
        /// Client shared through the constructor; this wrapper never disposes it and only detaches
        /// its own moniker from it.
        /// </summary>
        private readonly ISqlClient db;
        /// <summary>
        /// Name under which this instance's database is attached; it becomes the first argument of
        /// every forwarded call.
        /// </summary>
        private readonly string moniker;

        public ClientDatabase(string moniker, string serverUrl, ISqlClient db)
        {
            // Attach runs before any field is set. If it throws, the constructor fails, no
            // instance is returned, and Dispose never runs for a moniker that was never attached.
            db.Attach(moniker, serverUrl);
            this.db = db;
            this.moniker = moniker;
        }

        /// <summary>
        /// Because values is passed by ref, the client may replace the caller's array. After the
        /// call, read values again instead of an array reference taken before it.
        /// </summary>
        public bool PrevFirst(string tableName, string[] colNames, ref object[] values)
        {
            return db.PrevFirst(moniker, tableName, colNames, ref values);
        }

        public void Insert(string tableName, string[] colNames, object[] values)
        {
            db.Insert(moniker, tableName, colNames, values);
        }

        public bool Exist(string tableName, string[] colNames, object[] values)
        {
            return db.Exist(moniker, tableName, colNames, values);
        }

        public bool Prev(string tableName, string[] colNames, ref object[] values)
        {
            return db.Prev(moniker, tableName, colNames, ref values);
        }

        public bool Get(string tableName, string[] colNames, ref object[] values)
        {
            return db.Get(moniker, tableName, colNames, ref values);
        }

        /// <summary>
        /// Only the moniker is passed, so no table name takes part in this lookup.
        /// </summary>
        public long GetUserVersion()
        {
            return db.GetUserVersion(moniker);
        }

        public bool NextFirst(string tableName, string[] colNames, ref object[] values)
        {
            return db.NextFirst(moniker, tableName, colNames, ref values);
        }

        public void Delete(string tableName, string[] colNames, object[] values)
        {
            db.Delete(moniker, tableName, colNames, values);
        }

        public void Update(string tableName, string[] colNames, object[] values)
        {
            db.Update(moniker, tableName, colNames, values);
        }

        public void Set(string tableName, string[] colNames, object[] values)
        {
            db.Set(moniker, tableName, colNames, values);
        }

        public bool Next(string tableName, string[] colNames, ref object[] values)
        {
            return db.Next(moniker, tableName, colNames, ref values);
        }

        public void DeleteAll(string tableName, string[] colNames, object[] values)
        {
            db.DeleteAll(moniker, tableName, colNames, values);
        }

        public bool ExistAny(string tableName, string[] colNames, object[] values)
        {
            return db.ExistAny(moniker, tableName, colNames, values);
        }

        /// <summary>
        /// Detaches only the moniker attached in the constructor; the shared client object itself
        /// is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (db != null)
            { db.Detach(moniker); }
        }

        public void AlterTable(string tableName, string description)
        {
            db.AlterTable(moniker, tableName, description);
        }

        /// <summary>
        /// The description string is forwarded as given; this class neither parses nor checks it.
        /// </summary>
        public void CreateTable(string tableName, string description)
        {
            db.CreateTable(moniker, tableName, description);
        }

        public void DropTable(string tableName)
        {
            db.DropTable(moniker, tableName);
        }

        public void InsertRaw(string tableName, string[] colNames, object[] values)
        {
            db.InsertRaw(moniker, tableName, colNames, values);
        }

        public void EnforceConstraints(string tableName)
        {
            db.EnforceConstraints(moniker, tableName);
        }

        /// <summary>
        /// count goes to the client unchanged. Each overload with an index argument differs from
        /// its twin only by forwarding that extra array.
        /// </summary>
        public object[,] NextVFirst(string tableName, string[] colNames, object[] values, long count)
        {
            return db.NextVFirst(moniker, tableName, colNames, values, count);
        }

        public object[,] NextVFirst(string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            return db.NextVFirst(moniker, tableName, colNames, values, count, index);
        }

        public object[,] NextV(string tableName, string[] colNames, object[] values, long count)
        {
            return db.NextV(moniker, tableName, colNames, values, count);
        }

        public object[,] NextV(string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            return db.NextV(moniker, tableName, colNames, values, count, index);
        }

        public object[,] PrevVFirst(string tableName, string[] colNames, object[] values, long count)
        {
            return db.PrevVFirst(moniker, tableName, colNames, values, count);
        }

        public object[,] PrevVFirst(string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            return db.PrevVFirst(moniker, tableName, colNames, values, count, index);
        }

        public object[,] PrevV(string tableName, string[] colNames, object[] values, long count)
        {
            return db.PrevV(moniker, tableName, colNames, values, count);
        }

        public object[,] PrevV(string tableName, string[] colNames, object[] values, long count, string[] index)
        {
            return db.PrevV(moniker, tableName, colNames, values, count, index);
        }

        /// <summary>
        /// sqlParams and paramValues are forwarded as two parallel arrays. The call is made on this
        /// instance's moniker, and the database argument is not passed on.
        /// </summary>
        public object[,] Query(string database, string sql, string[] sqlParams, object[] paramValues)
        {
            return db.Query(moniker, sql, sqlParams, paramValues);
        }

    }
}
