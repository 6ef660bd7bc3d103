namespace DORRILIN
{
  /// <summary>
  /// Operace nad schematem a hromadné operace, které mají shodný tvar na straně
  /// serveru (ISqlServer) i klienta (ISqlClient).
  /// </summary>
  public interface ISqlContract
  {
    void AlterTable(string moniker, string tableName, string description);
    void CreateTable(string moniker, string tableName, string description);
    void DropTable(string moniker, string tableName);
    void InsertRaw(string moniker, string tableName, string[] colNames, object[] values);
    void EnforceConstraints(string moniker, string tableName);

    object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count);
    object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count);
    object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count);
    object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index);
    object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count);
    object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index);

    object[,] Query(string moniker, string sql, string[] sqlParams, object[] paramValues);
  }
}
