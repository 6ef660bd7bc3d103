/*
 * Routes database operations from callers to server engines, keyed by a database moniker. The
 * servers map caches one engine per normalized address. An engine is either built on first use
 * from the address scheme (a reflectively loaded local engine for file addresses, remoting proxies
 * for http, tcp and dcom) or taken from an engine the caller passes in. Attach binds a moniker to
 * an engine in the dbs map, and each data, schema and bulk method looks the moniker up there,
 * throwing InvalidOperationException when it is missing. CreateDatabase and DropDatabase work by
 * server address and need no attached moniker, so a database is typically created, then attached,
 * used and detached. Dispose clears both maps and disposes engines that implement IDisposable.
 */
namespace DORRILIN
{ // using
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Globalization;
  using System.Reflection;
  using DORRILIN;

  /// <summary>
  /// Holds no connection of its own; all work is delegated to the ISqlServer found for a moniker,
  /// so the class is only as thread-safe as its two unsynchronized dictionaries.
  /// </summary>
  public class SqlClient : ISqlClient
  { // SqlClient

    #region atributy
    private IDictionary<string, ISqlServer> servers = new Dictionary<string, ISqlServer>();
    /// <summary>
    /// Attached databases keyed by moniker with the default case-sensitive comparer, unlike server
    /// addresses, which are lowercased before lookup.
    /// </summary>
    private IDictionary<string, ISqlServer> dbs = new Dictionary<string, ISqlServer>();
    #endregion

    #region konstruktory
    /// <summary>
    /// Both maps start empty, so nothing can be used until CreateDatabase or Attach registers a
    /// server.
    /// </summary>
    public SqlClient()
    {
    }
    #endregion

    // Rozpoznára lokální server a převede adresu. Vrací kanonickou adresu
    // serveru. 
    private string normalizeServerAddress(string serverAddress)
    {
      // An empty address means the local engine in the executable's own folder; any other address
      // is only lowercased, and a null address fails with NullReferenceException at the ToLower
      // call.
      string normalServerAddress;
      if (serverAddress == "")
      {
        String currentDir = Path
         .GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName)
            .TrimEnd('\\', '/');
        normalServerAddress = "file://" + currentDir + "/";
      }
      else
      {
        normalServerAddress = serverAddress
          .ToLower(CultureInfo.InvariantCulture);
      }
      return normalServerAddress;
    }

    /// <summary>
    /// Returns the cached engine for the address, or creates and caches one; once an address is
    /// cached, a serverEngine passed later for that address is ignored.
    /// </summary>
    private ISqlServer getServer(string serverUrl, ISqlServer serverEngine)
    { // getServer
      ISqlServer server;
      string normalServerUrl = normalizeServerAddress(serverUrl);
      // Pokud už server zpřístupnili, vrátím jej
      if (!servers.TryGetValue(normalServerUrl, out server))
      { // Pokud nemám server k dispozici
        // The Uri is parsed even when an engine is supplied, so a malformed address throws
        // UriFormatException before anything is cached.
        Uri serverUri = new Uri(normalServerUrl);
        if (serverEngine != null)
        {
          server = serverEngine;
        }
        else
        { // Podle transportního protokolu vytvořím serverOvou komponentu
          // The scheme selects the transport; each branch either assigns server or throws, so
          // reaching servers.Add always means a new entry.
          switch (serverUri.Scheme)
          {
            case "file" :
              {
                // LocalPath turns the file URL back into a file-system path, which becomes the
                // single constructor argument of the local engine.
                string dbFile = new Uri(normalServerUrl).LocalPath;
                // The local engine's assembly is loaded by name at run time, and the engine is
                // then built through reflection.
                Assembly msqlsrvoAssembly = Assembly.Load("msqlsrvo, PublicKeyToken=78e00a37dbb6a03f");
                if (msqlsrvoAssembly == null) throw new InvalidOperationException("Nepodařilo se zavést knihovnu msqlsrvo");
                object[] ConstructorParameters = new object[] {dbFile};
                // Creates DORRILIN.SqlServer with a case-sensitive type name, using its public
                // instance constructor that takes the path string.
                server = (ISqlServer) msqlsrvoAssembly.CreateInstance(
                  "DORRILIN.SqlServer", false,
                   BindingFlags.Instance | BindingFlags.Public,
                   null,
                   ConstructorParameters,
                   CultureInfo.CurrentCulture, null);
                break;
              }
            case "http" :
            case "tcp" :
              {
                // http and tcp share the remoting proxy; the full normalized URL is passed so the
                // proxy knows the endpoint.
                server = new Proxy(new RemotingProxy(normalServerUrl));
                break;
              } // end switch case
            case "dcom": {
              // dcom addresses are wrapped the same way as remoting ones, behind the common Proxy
              // type.
              server = new Proxy(new DcomProxy(normalServerUrl));
              break;
            } // end switch case            
            // Unsupported schemes throw here, before servers.Add, so a failed address leaves the
            // cache unchanged.
            default:
              throw new ArgumentException("Neznamy transport " + serverUri.Scheme, "serverUrl");
          } // end switch
        }
        // Add comes only after the engine is built, so a failed load or construction never leaves
        // a half-made cache entry.
        servers.Add(normalServerUrl, server);
      } // end if
      return server;
    } // getServer
    #region Připojování a odpojování databází
    // Zpřístupní databázi se zadaným přístupovým jménem, přičemž server zadám 
    // podle adresy serveru určitou dovedností spojení nebo závisle ma předaném
    // rozhraní už hotového serveru.

    public void Attach(string databaseMoniker, string serverUrl, ISqlServer serverEngine)
    { // Attach
      // Attaching a moniker that is already present does nothing, even if serverUrl names another
      // server; detach it first to rebind. Steps run in order: get or create the engine, mount,
      // then register the moniker.
      ISqlServer server;
      // Pokud už je databáze připojená
      if (!dbs.TryGetValue(databaseMoniker, out server))
      { // Zpřístupním server podle 
        server = getServer(serverUrl, serverEngine);
        // Only the local engine type is told to mount; proxied servers skip Mount. If Mount
        // throws, the moniker stays unattached, but the engine stays cached.
        if (server.GetType().FullName.Equals("DORRILIN.SqlServer"))
        {
          server.Mount(databaseMoniker);
        }
        dbs.Add(databaseMoniker, server);
      } // end if
    } // Attach

    // Zpřístupní databázi se zadaným přístupovým jménem, přičemž server zadám 
    // podle adresy serveru určitou dovedností spojení nebo závisle ma předaném
    // rozhraní už hotového serveru.
    public void Attach(string databaseMoniker, string serverUrl)
    {
      // Passing null makes getServer create the engine from the address scheme when it is not
      // cached already.
      Attach(databaseMoniker, serverUrl, null);
    } // Attach

    // Odpojí databázi.
    public void Detach(string moniker)
    { // Detach
      // The moniker must be attached, or InvalidOperationException is thrown.
      ISqlServer server;
      // Pokud už je zpřístupněna
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      // Mirrors Attach: only the local engine type is unmounted, and it is unmounted before
      // removal, so a failing Unmount leaves the moniker attached.
      if (server.GetType().FullName.Equals("DORRILIN.SqlServer"))
      {
        server.Unmount(moniker);
      }
      dbs.Remove(moniker);
    } // Detach
    #endregion

    // Implementace rozhraní IDisposable slouží k odpojení všech databází 
    // a destrukce klienta.
    public void Dispose()
    {
      // Attached monikers are dropped without calling Unmount, unlike Detach; cleanup is left to
      // each engine's own Dispose.
      dbs.Clear();
      foreach (ISqlServer server in servers.Values)
      {
        IDisposable disposableServer = server as IDisposable;
        // Engines that do not implement IDisposable, such as any proxy that doesn't, are just
        // released from the cache.
        if (disposableServer != null) disposableServer.Dispose();
      }
      servers.Clear();
    }

    #region Manipulace s daty
    public void Set(string moniker, string tableName, string[] colNames, object[] values)
    { // Set
      // Like every data method below, resolves the engine by moniker and passes the moniker on as
      // well, since one engine may serve several databases.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.Set(moniker, tableName, colNames, values);
    } // end Set

    public void Update(string moniker, string tableName, string[] colNames, object[] values)
    { // Update
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.Update(moniker, tableName, colNames, values);
    } // end Update

    public void Insert(string moniker, string tableName, string[] colNames, object[] values)
    { // Insert
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.Insert(moniker, tableName, colNames, values);
    } // end Insert


    /// <summary>
    /// Get and the cursor methods below pass values by ref, so the engine may fill or replace the
    /// caller's array; the bool result comes back unchanged from the engine.
    /// </summary>
    public bool Get(string moniker, string tableName, string[] colNames, ref object[] values)
    { // Get
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.Get(moniker, tableName, colNames, ref values);
    } // end Get

    public bool NextFirst(string moniker, string tableName, string[] colNames, ref object[] values)
    { // NextFirst
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.NextFirst(moniker, tableName, colNames, ref values);
    } // end NextFirst

    public bool Next(string moniker, string tableName, string[] colNames, ref object[] values)
    { // Next
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.Next(moniker, tableName, colNames, ref values);
    } // Next

    public bool PrevFirst(string moniker, string tableName, string[] colNames, ref object[] values)
    { // PrevFirst
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.PrevFirst(moniker, tableName, colNames, ref values);
    } // end PrevFirst

    public bool Prev(string moniker, string tableName, string[] colNames, ref object[] values)
    { // Prev
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.Prev(moniker, tableName, colNames, ref values);
    } // end Prev

    /// <summary>
    /// ExistAny and Exist take the values by value and only report the engine's answer.
    /// </summary>
    public bool ExistAny(string moniker, string tableName, string[] colNames, object[] values)
    { // ExistAny
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.ExistAny(moniker, tableName, colNames, values);
    } // end ExistAny

    public bool Exist(string moniker, string tableName, string[] colNames, object[] values)
    { // Exist
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.Exist(moniker, tableName, colNames, values);
    } // end Exist


    /// <summary>
    /// DeleteAll and Delete differ only in which engine method they call; the client adds no checks
    /// beyond the attach lookup.
    /// </summary>
    public void DeleteAll(string moniker, string tableName, string[] colNames, object[] values)
    {
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.DeleteAll(moniker, tableName, colNames, values);
    }

    public void Delete(string moniker, string tableName, string[] colNames, object[] values)
    { // Delete
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.Delete(moniker, tableName, colNames, values);
    } // end Delete
    #endregion

    #region Správa schemat databáze
    // Vrátí verzi schématu
    public long GetUserVersion(string moniker)
    { // GetUSerVersion
      // Returns the engine's schema version for the attached database, unchanged.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.GetUserVersion(moniker);
    } // end GetUserVersion

    public void Mount(string moniker)
    {
      // Unlike Attach, this public Mount calls the engine's Mount whatever its type, and it
      // requires the moniker to be attached already.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.Mount(moniker);
    }
    // end Mount

    public void AlterTable(string moniker, string tableName, string description)
    { // AlterTable
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.AlterTable(moniker, tableName, description);
    } // end AlterTable

    public void CreateDatabase(string moniker, string serverAddress, string parameters)
    { // CreateDatabase
      CreateDatabase(moniker, serverAddress, parameters, null);
    } // end CreateDatabase
    // Vytvoří na serveru databázi s daným jménem
    public void CreateDatabase(string moniker, string serverAddress, string parameters, ISqlServer serverEngine)
    { // CreateDatabase
      // Works by address, not by attachment: the engine is cached, but the new database is not
      // added to dbs, so Attach is still needed before data calls.
      ISqlServer server = getServer(serverAddress, serverEngine);
      server.CreateDatabase(moniker, parameters);
    } // end CreateDatabase

    public void CreateTable(string moniker, string tableName, string description)
    { // CreateTable
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.CreateTable(moniker, tableName, description);
    } // end CreateTable


    // Smaže databázi o zadaném názvu.
    public void DropDatabase(string moniker, string serverAddress)
    { // DropDatabase
      DropDatabase(moniker, serverAddress, null);
    } // end DropDatabase

    public void DropDatabase(string moniker, string serverAddress, ISqlServer serverEngine)
    { // DropDatabase
      // Also works by address; a moniker attached to the dropped database stays in dbs until
      // Detach.
      ISqlServer server = getServer(serverAddress, serverEngine);
      server.DropDatabase(moniker);
    } // end DropDatabase

    public void DropTable(string moniker, string tableName)
    { // DropTable
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.DropTable(moniker, tableName);
    } // end DropTable
    #endregion

    #region Neoznačená data

    public void InsertRaw(string moniker, string tableName, string[] colNames, object[] values)
    { // InsertRaw

      // Forwarded like Insert, but through the engine's separate InsertRaw entry point.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.InsertRaw(moniker, tableName, colNames, values);
    } // end InsertRaw

    public void EnforceConstraints(string moniker, string tableName)
    { // EnforceConstraints
      // Forwards only the table name; this client tracks no constraint state.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      server.EnforceConstraints(moniker, tableName);
    } // end EnforceConstraints
    #endregion

    #region Hromadné operace

    public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
    { // NextVFirst
      // The bulk reads return a two-dimensional array built by the engine; count and the optional
      // index column names pass through unchecked.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.NextVFirst(moniker, tableName, colNames, values, count);
    } // end NextVFirst

    public object[,] NextVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    { // NextVFirst
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.NextVFirst(moniker, tableName, colNames, values, count, index);
    } // end NextVFirst

    public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count)
    { // NextV
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.NextV(moniker, tableName, colNames, values, count);
    } // end NextV

    public object[,] NextV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    { // NextV
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.NextV(moniker, tableName, colNames, values, count, index);
    } // end NextV

    public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count)
    { // PrevVFirst
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.PrevVFirst(moniker, tableName, colNames, values, count);
    } // end PrevVFirst

    public object[,] PrevVFirst(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    { // PrevVFirst
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.PrevVFirst(moniker, tableName, colNames, values, count, index);
    } // end PrevVFirst

    public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count)
    { // PrevV
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.PrevV(moniker, tableName, colNames, values, count);
    } // end PrevV

    public object[,] PrevV(string moniker, string tableName, string[] colNames, object[] values, long count, string[] index)
    { // PrevV
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.PrevV(moniker, tableName, colNames, values, count, index);
    } // end PrevV

    public object[,] Query(string moniker, string sql, string[] sqlParams, object[] paramValues)
    { // Query
      // The SQL text, parameter names and values go to the engine as given; matching names to
      // values by position is left to the engine.
      ISqlServer server;
      if (!dbs.TryGetValue(moniker, out server))
      {
        throw new InvalidOperationException(string.Format("Database {0} is not attached.", moniker));
      } // end if
      return server.Query(moniker, sql, sqlParams, paramValues);
    } // end Query

    #endregion

  } // end SqlClient

} // end using
