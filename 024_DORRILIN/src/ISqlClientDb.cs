using System;

namespace DORRILIN
{
  /// <summary>
  /// Databáze připojená pod pevným monikerem (ClientDatabase).
  /// </summary>
  public interface ISqlClientDb : IDisposable
  {
    void Set(string tableName, string[] colNames, object[] values);
    void Update(string tableName, string[] colNames, object[] values);
    void Insert(string tableName, string[] colNames, object[] values);
    bool Get(string tableName, string[] colNames, ref object[] values);
    bool NextFirst(string tableName, string[] colNames, ref object[] values);
    bool Next(string tableName, string[] colNames, ref object[] values);
    bool PrevFirst(string tableName, string[] colNames, ref object[] values);
    bool Prev(string tableName, string[] colNames, ref object[] values);
    bool Exist(string tableName, string[] colNames, object[] values);
    bool ExistAny(string tableName, string[] colNames, object[] values);
    void Delete(string tableName, string[] colNames, object[] values);
    void DeleteAll(string tableName, string[] colNames, object[] values);
    long GetUserVersion();

    void AlterTable(string tableName, string description);
    void CreateTable(string tableName, string description);
    void DropTable(string tableName);
    void InsertRaw(string tableName, string[] colNames, object[] values);
    void EnforceConstraints(string tableName);

    object[,] NextVFirst(string tableName, string[] colNames, object[] values, long count);
    object[,] NextVFirst(string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] NextV(string tableName, string[] colNames, object[] values, long count);
    object[,] NextV(string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] PrevVFirst(string tableName, string[] colNames, object[] values, long count);
    object[,] PrevVFirst(string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] PrevV(string tableName, string[] colNames, object[] values, long count);
    object[,] PrevV(string tableName, string[] colNames, object[] values, long count, string[] index);

    object[,] Query(string database, string sql, string[] sqlParams, object[] paramValues);
  }
}
