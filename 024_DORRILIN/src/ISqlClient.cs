using System;

namespace DORRILIN
{
  /// <summary>
  /// Klient datových serverů: databáze (monikery) připojuje k serverům podle adresy.
  /// </summary>
  public interface ISqlClient : ISqlContract, IDisposable
  {
    void Attach(string databaseMoniker, string serverUrl);
    void Attach(string databaseMoniker, string serverUrl, ISqlServer serverEngine);
    void Detach(string moniker);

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
    void CreateDatabase(string moniker, string serverAddress, string parameters);
    void DropDatabase(string moniker, string serverAddress);
  }
}
