// Stand-in for msqlsrvo (DORRILIN.SqlServer), the DORRILIN local file engine that msqlclio loads by name
// ("msqlsrvo", ctor(string dbDirectory)). The engine is not in the repository; this replacement hands the
// work to SQLite: a database is the SQLite file <dbDirectory>/<moniker>.
//
// The "simulated key" of a table is its primary key (in key order), or the columns of the given index.
// The key given to a call is the values of the key columns named in colNames, taken in key order up to the
// first one that is missing or null (a partial key is a prefix).
//   NextFirst / NextVFirst : records whose key is >= the given key, ascending;   Next / NextV: key >  given.
//   PrevFirst / PrevVFirst : records whose key is <= the given key, descending;  Prev / PrevV: key <  given.
// A found record's values are written back into values[] for every name in colNames.
// Get, Exist, Delete need the whole key; ExistAny and DeleteAll match every given non-null value.
// Set updates the record with the key or inserts it; Update only updates; Insert fails on a duplicate key.
// The "DORRILIN DDL" descriptions are SQLite text: CreateTable takes the column definitions,
// AlterTable the rest of an ALTER TABLE statement; CreateDatabase takes "user_version=N" parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Data.Sqlite;

namespace DORRILIN
{
  public class SqlServer : ISqlServer, IDisposable
  {
    private readonly string directory;
    private readonly IDictionary<string, SqliteConnection> mounted = new Dictionary<string, SqliteConnection>();

    public SqlServer(string dbDirectory)
    {
      directory = dbDirectory;
    }

    private string path(string moniker)
    {
      return Path.Combine(directory, moniker);
    }

    private static SqliteConnection open(string file, bool create)
    {
      var csb = new SqliteConnectionStringBuilder();
      csb.DataSource = file;
      csb.Mode = create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite;
      csb.Pooling = false;
      var connection = new SqliteConnection(csb.ToString());
      connection.Open();
      execute(connection, "PRAGMA foreign_keys = ON");
      return connection;
    }

    private SqliteConnection db(string moniker)
    {
      SqliteConnection connection;
      if (!mounted.TryGetValue(moniker, out connection))
        throw new InvalidOperationException(string.Format("Database {0} is not mounted.", moniker));
      return connection;
    }

    private static string quote(string name)
    {
      return "\"" + name.Replace("\"", "\"\"") + "\"";
    }

    private static int execute(SqliteConnection connection, string sql, params object[] values)
    {
      using (var command = createCommand(connection, sql, values))
        return command.ExecuteNonQuery();
    }

    private static SqliteCommand createCommand(SqliteConnection connection, string sql, object[] values)
    {
      var command = connection.CreateCommand();
      command.CommandText = sql;
      for (int i = 0; i < values.Length; i++)
        command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
      return command;
    }

    private static object value(object v)
    {
      return v is DBNull ? null : v;
    }

    #region Mount
    public void Mount(string moniker)
    {
      if (mounted.ContainsKey(moniker)) return;
      string file = path(moniker);
      if (!File.Exists(file))
        throw new FileNotFoundException(string.Format("Database {0} does not exist.", moniker), file);
      mounted.Add(moniker, open(file, false));
    }

    public void Unmount(string moniker)
    {
      SqliteConnection connection;
      if (mounted.TryGetValue(moniker, out connection))
      {
        connection.Dispose();
        mounted.Remove(moniker);
      }
    }

    public void Dispose()
    {
      foreach (var connection in mounted.Values) connection.Dispose();
      mounted.Clear();
    }
    #endregion

    #region Key handling
    private static string[] primaryKey(SqliteConnection connection, string tableName)
    {
      var keys = new SortedList<long, string>();
      bool exists = false;
      using (var command = createCommand(connection, "SELECT name, pk FROM pragma_table_info(@p0)", new object[] { tableName }))
      using (var reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          exists = true;
          long pk = reader.GetInt64(1);
          if (pk > 0) keys.Add(pk, reader.GetString(0));
        }
      }
      if (!exists) throw new ArgumentException(string.Format("Table {0} does not exist.", tableName), "tableName");
      if (keys.Count == 0) return new string[] { "rowid" };
      return new List<string>(keys.Values).ToArray();
    }

    private static IDictionary<string, object> map(string[] colNames, object[] values)
    {
      var given = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0; i < colNames.Length; i++)
        given[colNames[i]] = values != null && i < values.Length ? values[i] : null;
      return given;
    }

    // Leading key columns with a value.
    private static List<KeyValuePair<string, object>> prefix(string[] key, IDictionary<string, object> given)
    {
      var result = new List<KeyValuePair<string, object>>();
      foreach (string k in key)
      {
        object v;
        if (!given.TryGetValue(k, out v) || v == null) break;
        result.Add(new KeyValuePair<string, object>(k, v));
      }
      return result;
    }

    private static List<KeyValuePair<string, object>> wholeKey(string[] key, IDictionary<string, object> given)
    {
      var result = prefix(key, given);
      if (result.Count != key.Length)
        throw new ArgumentException("The whole key must be given: " + string.Join(", ", key), "values");
      return result;
    }

    private static string columns(string[] colNames)
    {
      var sb = new StringBuilder();
      foreach (string c in colNames)
      {
        if (sb.Length > 0) sb.Append(", ");
        sb.Append(quote(c));
      }
      return sb.ToString();
    }

    private static string equalities(List<KeyValuePair<string, object>> pairs, List<object> parameters)
    {
      var parts = new List<string>();
      foreach (var pair in pairs)
      {
        parts.Add(quote(pair.Key) + " = @p" + parameters.Count);
        parameters.Add(pair.Value);
      }
      return parts.Count == 0 ? "1 = 1" : string.Join(" AND ", parts.ToArray());
    }

    private static List<KeyValuePair<string, object>> nonNull(IDictionary<string, object> given)
    {
      var result = new List<KeyValuePair<string, object>>();
      foreach (var pair in given)
        if (pair.Value != null) result.Add(pair);
      return result;
    }

    // Records in key order from the given key: forward or backward, with or without the given key itself.
    private object[,] read(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index, bool forward, bool inclusive)
    {
      SqliteConnection connection = db(moniker);
      string[] key = index != null && index.Length > 0 ? index : primaryKey(connection, tableName);
      var from = prefix(key, map(colNames, values));
      var parameters = new List<object>();
      string where = "";
      if (from.Count > 0)
      {
        var cols = new List<string>();
        var vals = new List<string>();
        foreach (var pair in from)
        {
          cols.Add(quote(pair.Key));
          vals.Add("@p" + parameters.Count);
          parameters.Add(pair.Value);
        }
        string op = (forward ? ">" : "<") + (inclusive ? "=" : "");
        where = " WHERE (" + string.Join(", ", cols.ToArray()) + ") " + op + " (" + string.Join(", ", vals.ToArray()) + ")";
      }
      var order = new List<string>();
      foreach (string k in key) order.Add(quote(k) + (forward ? " ASC" : " DESC"));
      string sql = "SELECT " + columns(colNames) + " FROM " + quote(tableName) + where
        + " ORDER BY " + string.Join(", ", order.ToArray()) + " LIMIT @p" + parameters.Count;
      parameters.Add(count);
      var rows = new List<object[]>();
      using (var command = createCommand(connection, sql, parameters.ToArray()))
      using (var reader = command.ExecuteReader())
      {
        while (reader.Read())
        {
          var row = new object[colNames.Length];
          for (int i = 0; i < row.Length; i++) row[i] = value(reader.GetValue(i));
          rows.Add(row);
        }
      }
      var result = new object[rows.Count, colNames.Length];
      for (int r = 0; r < rows.Count; r++)
        for (int c = 0; c < colNames.Length; c++) result[r, c] = rows[r][c];
      return result;
    }

    private bool readOne(string moniker, string tableName, string[] colNames, ref object[] values, bool forward, bool inclusive)
    {
      object[,] found = read(moniker, tableName, colNames, values, 1, null, forward, inclusive);
      if (found.GetLength(0) == 0) return false;
      var result = new object[colNames.Length];
      for (int c = 0; c < colNames.Length; c++) result[c] = found[0, c];
      values = result;
      return true;
    }
    #endregion

    #region Records
    public bool Get(string moniker, string tableName, string[] colNames, ref object[] values)
    {
      SqliteConnection connection = db(moniker);
      var parameters = new List<object>();
      string where = equalities(wholeKey(primaryKey(connection, tableName), map(colNames, values)), parameters);
      using (var command = createCommand(connection, "SELECT " + columns(colNames) + " FROM " + quote(tableName) + " WHERE " + where, parameters.ToArray()))
      using (var reader = command.ExecuteReader())
      {
        if (!reader.Read()) return false;
        var result = new object[colNames.Length];
        for (int i = 0; i < result.Length; i++) result[i] = value(reader.GetValue(i));
        values = result;
        return true;
      }
    }

    public bool NextFirst(string moniker, string tableName, string[] colNames, ref object[] values)
    {
      return readOne(moniker, tableName, colNames, ref values, true, true);
    }

    public bool Next(string moniker, string tableName, string[] colNames, ref object[] values)
    {
      return readOne(moniker, tableName, colNames, ref values, true, false);
    }

    public bool PrevFirst(string moniker, string tableName, string[] colNames, ref object[] values)
    {
      return readOne(moniker, tableName, colNames, ref values, false, true);
    }

    public bool Prev(string moniker, string tableName, string[] colNames, ref object[] values)
    {
      return readOne(moniker, tableName, colNames, ref values, false, false);
    }

    public bool Exist(string moniker, string tableName, string[] colNames, object[] values)
    {
      SqliteConnection connection = db(moniker);
      return exists(connection, tableName, wholeKey(primaryKey(connection, tableName), map(colNames, values)));
    }

    public bool ExistAny(string moniker, string tableName, string[] colNames, object[] values)
    {
      return exists(db(moniker), tableName, nonNull(map(colNames, values)));
    }

    private int update(SqliteConnection connection, string tableName, string[] colNames, object[] values)
    {
      string[] key = primaryKey(connection, tableName);
      var given = map(colNames, values);
      var keyValues = wholeKey(key, given);
      var set = new List<string>();
      var parameters = new List<object>();
      foreach (var pair in given)
      {
        if (keyValues.Exists(k => string.Equals(k.Key, pair.Key, StringComparison.OrdinalIgnoreCase))) continue;
        set.Add(quote(pair.Key) + " = @p" + parameters.Count);
        parameters.Add(pair.Value);
      }
      if (set.Count == 0)
        return exists(connection, tableName, keyValues) ? 1 : 0;
      string where = equalities(keyValues, parameters);
      return execute(connection, "UPDATE " + quote(tableName) + " SET " + string.Join(", ", set.ToArray()) + " WHERE " + where, parameters.ToArray());
    }

    private static bool exists(SqliteConnection connection, string tableName, List<KeyValuePair<string, object>> match)
    {
      var parameters = new List<object>();
      string where = equalities(match, parameters);
      using (var command = createCommand(connection, "SELECT EXISTS (SELECT 1 FROM " + quote(tableName) + " WHERE " + where + ")", parameters.ToArray()))
        return Convert.ToInt64(command.ExecuteScalar()) != 0;
    }

    private static void insert(SqliteConnection connection, string tableName, string[] colNames, object[] values)
    {
      var names = new List<string>();
      for (int i = 0; i < colNames.Length; i++) names.Add("@p" + i);
      var all = new object[colNames.Length];
      for (int i = 0; i < all.Length; i++) all[i] = values != null && i < values.Length ? values[i] : null;
      execute(connection, "INSERT INTO " + quote(tableName) + " (" + columns(colNames) + ") VALUES (" + string.Join(", ", names.ToArray()) + ")", all);
    }

    public void Set(string moniker, string tableName, string[] colNames, object[] values)
    {
      SqliteConnection connection = db(moniker);
      using (var transaction = connection.BeginTransaction())
      {
        if (update(connection, tableName, colNames, values) == 0)
          insert(connection, tableName, colNames, values);
        transaction.Commit();
      }
    }

    public void Update(string moniker, string tableName, string[] colNames, object[] values)
    {
      update(db(moniker), tableName, colNames, values);
    }

    public void Insert(string moniker, string tableName, string[] colNames, object[] values)
    {
      insert(db(moniker), tableName, colNames, values);
    }

    public void Delete(string moniker, string tableName, string[] colNames, object[] values)
    {
      SqliteConnection connection = db(moniker);
      var parameters = new List<object>();
      string where = equalities(wholeKey(primaryKey(connection, tableName), map(colNames, values)), parameters);
      execute(connection, "DELETE FROM " + quote(tableName) + " WHERE " + where, parameters.ToArray());
    }

    public void DeleteAll(string moniker, string tableName, string[] colNames, object[] values)
    {
      var parameters = new List<object>();
      string where = equalities(nonNull(map(colNames, values)), parameters);
      execute(db(moniker), "DELETE FROM " + quote(tableName) + " WHERE " + where, parameters.ToArray());
    }
    #endregion

    #region Schema
    public long GetUserVersion(string moniker)
    {
      using (var command = createCommand(db(moniker), "PRAGMA user_version", new object[0]))
        return Convert.ToInt64(command.ExecuteScalar());
    }

    public void CreateDatabase(string moniker, string parameters)
    {
      string file = path(moniker);
      if (File.Exists(file))
        throw new InvalidOperationException(string.Format("Database {0} already exists.", moniker));
      long userVersion = 0;
      foreach (string part in (parameters ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
      {
        string[] pair = part.Split(new char[] { '=' }, 2);
        if (pair.Length == 2 && pair[0].Trim().Equals("user_version", StringComparison.OrdinalIgnoreCase))
          userVersion = long.Parse(pair[1].Trim(), CultureInfo.InvariantCulture);
        else
          throw new ArgumentException("Unknown database parameter: " + part, "parameters");
      }
      using (var connection = open(file, true))
        execute(connection, "PRAGMA user_version = " + userVersion.ToString(CultureInfo.InvariantCulture));
    }

    public void DropDatabase(string moniker)
    {
      Unmount(moniker);
      string file = path(moniker);
      if (!File.Exists(file))
        throw new FileNotFoundException(string.Format("Database {0} does not exist.", moniker), file);
      File.Delete(file);
    }

    public void CreateTable(string moniker, string tableName, string description)
    {
      execute(db(moniker), "CREATE TABLE " + quote(tableName) + " (" + description + ")");
    }

    public void AlterTable(string moniker, string tableName, string description)
    {
      execute(db(moniker), "ALTER TABLE " + quote(tableName) + " " + description);
    }

    public void DropTable(string moniker, string tableName)
    {
      execute(db(moniker), "DROP TABLE " + quote(tableName));
    }

    public void InsertRaw(string moniker, string tableName, string[] colNames, object[] values)
    {
      SqliteConnection connection = db(moniker);
      execute(connection, "PRAGMA foreign_keys = OFF");
      insert(connection, tableName, colNames, values);
    }

    public void EnforceConstraints(string moniker, string tableName)
    {
      SqliteConnection connection = db(moniker);
      using (var command = createCommand(connection, "SELECT COUNT(*) FROM pragma_foreign_key_check(@p0)", new object[] { tableName }))
      {
        long broken = Convert.ToInt64(command.ExecuteScalar());
        if (broken > 0)
          throw new InvalidOperationException(string.Format("Table {0} has {1} record(s) that break a reference.", tableName, broken));
      }
      execute(connection, "PRAGMA foreign_keys = ON");
    }
    #endregion

    #region Batch reads
    public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
    {
      return read(moniker, tableName, colNames, values, count, null, true, true);
    }

    public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    {
      return read(moniker, tableName, colNames, values, count, index, true, true);
    }

    public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count)
    {
      return read(moniker, tableName, colNames, values, count, null, true, false);
    }

    public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    {
      return read(moniker, tableName, colNames, values, count, index, true, false);
    }

    public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
    {
      return read(moniker, tableName, colNames, values, count, null, false, true);
    }

    public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    {
      return read(moniker, tableName, colNames, values, count, index, false, true);
    }

    public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count)
    {
      return read(moniker, tableName, colNames, values, count, null, false, false);
    }

    public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    {
      return read(moniker, tableName, colNames, values, count, index, false, false);
    }

    public object[,] Query(string moniker, string sql, string[] sqlParams, object[] paramValues)
    {
      using (var command = db(moniker).CreateCommand())
      {
        command.CommandText = sql;
        for (int i = 0; sqlParams != null && i < sqlParams.Length; i++)
        {
          string name = sqlParams[i];
          if (name.Length > 0 && "@:$".IndexOf(name[0]) < 0) name = "@" + name;
          command.Parameters.AddWithValue(name, paramValues[i] ?? DBNull.Value);
        }
        var rows = new List<object[]>();
        int width;
        using (var reader = command.ExecuteReader())
        {
          width = reader.FieldCount;
          while (reader.Read())
          {
            var row = new object[width];
            for (int i = 0; i < width; i++) row[i] = value(reader.GetValue(i));
            rows.Add(row);
          }
        }
        var result = new object[rows.Count, width];
        for (int r = 0; r < rows.Count; r++)
          for (int c = 0; c < width; c++) result[r, c] = rows[r][c];
        return result;
      }
    }
    #endregion
  }
}
