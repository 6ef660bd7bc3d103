namespace DORRILIN
{
  /// <summary>
  /// Datový server: lokální souborový stroj (msqlsrvo) nebo vzdálený server za Proxy.
  /// </summary>
  public interface ISqlServer : ISqlContract
  {
    void Mount(string moniker);
    void Unmount(string moniker);

    void Set(string moniker, string tableName, string[] colNames, object[] values);
    void Update(string moniker, string tableName, string[] colNames, object[] values);
    void Insert(string moniker, string tableName, string[] colNames, object[] values);
    bool Get(string moniker, string tableName, string[] colNames, ref object[] values);
    bool NextFirst(string moniker, string tableName, string[] colNames, ref object[] values);
    bool Next(string moniker, string tableName, string[] colNames, ref object[] values);
    bool PrevFirst(string moniker, string tableName, string[] colNames, ref object[] values);
    bool Prev(string moniker, string tableName, string[] colNames, ref object[] values);
    bool Exist(string moniker, string tableName, string[] colNames, object[] values);
    bool ExistAny(string moniker, string tableName, string[] colNames, object[] values);
    void Delete(string moniker, string tableName, string[] colNames, object[] values);
    void DeleteAll(string moniker, string tableName, string[] colNames, object[] values);

    long GetUserVersion(string moniker);
    void CreateDatabase(string moniker, string parameters);
    void DropDatabase(string moniker);
  }
}
