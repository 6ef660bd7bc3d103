// Stand-in for the remote DORRILIN server that msqlclio reaches through .NET Remoting (RemotingProxy):
// the object behind tcp://host:port/dorrilin.rem and http://host:port/dialogup/dorrilin.rem.
// NetDo("INVOKE#DORRILIN", "ISqlServer.<Func>", moniker, table, ...) is handed to the msqlsrvo stand-in
// (DORRILIN.SqlServer over SQLite files in one folder), parameters laid out as msqlclio's Proxy lays them.
// A database is opened on its first use. A server started as an older version knows "ISqlServer.Touch" instead of "ISqlServer.Mount" and "ISqlServer.Unmount".
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using DORRILIN;
using DORRILIN.Interface;

namespace DorrilinRemoting
{
    public class DorrilinServer : MarshalByRefObject, IRemotingContract
    {
        private readonly SqlServer engine;
        private readonly bool olderVersion;
        private readonly object gate = new object();
        private static readonly string[] serverFunctions = { "ISqlServer.Mount", "ISqlServer.Touch", "ISqlServer.Unmount", "ISqlServer.CreateDatabase", "ISqlServer.DropDatabase" };

        public DorrilinServer(string dbDirectory, bool olderVersion)
        {
            engine = new SqlServer(dbDirectory);
            this.olderVersion = olderVersion;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public object NetDo(string routine, ref object v1, ref object v2, ref object v3, ref object v4, ref object v5, ref object v6, ref object v7, ref object v8, ref object v9, ref object v10, ref object v11, ref object v12, ref object v13, ref object v14, ref object v15, ref object v16)
        {
            if (routine != "INVOKE#DORRILIN")
                throw new ArgumentException("Neznámá rutina " + routine, "routine");
            object[] v = { v1, v2, v3, v4, v5, v6, v7, v8, v9, v10, v11, v12, v13, v14, v15, v16 };
            object result;
            lock (gate)
            {
                // The routine runs by reflection: its faults reach the caller inside a TargetInvocationException.
                result = GetType().GetMethod("invokeDorrilin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { v });
            }
            v1 = v[0]; v2 = v[1]; v3 = v[2]; v4 = v[3]; v5 = v[4]; v6 = v[5]; v7 = v[6]; v8 = v[7];
            v9 = v[8]; v10 = v[9]; v11 = v[10]; v12 = v[11]; v13 = v[12]; v14 = v[13]; v15 = v[14]; v16 = v[15];
            return result;
        }

        public string NetXecute(string command)
        {
            throw new ArgumentException("Nepodporovaný příkaz.", "command");
        }

        private object invokeDorrilin(object[] v)
        {
            string function = v[0] as string;
            string moniker = v[1] as string;
            try
            {
                return call(function, moniker, v);
            }
            catch (DbException e)
            {
                // Database faults travel as plain exceptions (the provider's own are not serializable).
                throw new InvalidOperationException(e.Message);
            }
        }

        private object call(string function, string moniker, object[] v)
        {
            string table = v[2] as string;
            string[] colNames = v[3] as string[];
            object[] values = v[4] as object[];
            long count = v[5] == null ? 0 : Convert.ToInt64(v[5]);
            string[] index = v[6] as string[];
            // The server opens a database on its first use: clients mount only their local engine.
            if (function != null && function.StartsWith("ISqlServer.") && Array.IndexOf(serverFunctions, function) < 0)
                engine.Mount(moniker);
            switch (olderVersion && (function == "ISqlServer.Mount" || function == "ISqlServer.Unmount") ? null : function)
            {
                case "ISqlServer.Mount":
                case "ISqlServer.Touch":
                    engine.Mount(moniker); return null;
                case "ISqlServer.Unmount": engine.Unmount(moniker); return null;
                case "ISqlServer.Get": { bool r = engine.Get(moniker, table, colNames, ref values); v[4] = values; return r; }
                case "ISqlServer.NextFirst": { bool r = engine.NextFirst(moniker, table, colNames, ref values); v[4] = values; return r; }
                case "ISqlServer.Next": { bool r = engine.Next(moniker, table, colNames, ref values); v[4] = values; return r; }
                case "ISqlServer.PrevFirst": { bool r = engine.PrevFirst(moniker, table, colNames, ref values); v[4] = values; return r; }
                case "ISqlServer.Prev": { bool r = engine.Prev(moniker, table, colNames, ref values); v[4] = values; return r; }
                case "ISqlServer.Exist": return engine.Exist(moniker, table, colNames, values);
                case "ISqlServer.ExistAny": return engine.ExistAny(moniker, table, colNames, values);
                case "ISqlServer.Set": engine.Set(moniker, table, colNames, values); return null;
                case "ISqlServer.Update": engine.Update(moniker, table, colNames, values); return null;
                case "ISqlServer.Insert": engine.Insert(moniker, table, colNames, values); return null;
                case "ISqlServer.Delete": engine.Delete(moniker, table, colNames, values); return null;
                case "ISqlServer.DeleteAll": engine.DeleteAll(moniker, table, colNames, values); return null;
                case "ISqlServer.InsertRaw": engine.InsertRaw(moniker, table, colNames, values); return null;
                case "ISqlServer.GetUserVersion": return engine.GetUserVersion(moniker);
                case "ISqlServer.CreateDatabase": engine.CreateDatabase(moniker, v[2] as string); return null;
                case "ISqlServer.DropDatabase": engine.DropDatabase(moniker); return null;
                case "ISqlServer.CreateTable": engine.CreateTable(moniker, table, v[3] as string); return null;
                case "ISqlServer.AlterTable": engine.AlterTable(moniker, table, v[3] as string); return null;
                case "ISqlServer.DropTable": engine.DropTable(moniker, table); return null;
                case "ISqlServer.EnforceConstraints": engine.EnforceConstraints(moniker, table); return null;
                case "ISqlServer.NextVFirst": return index == null ? engine.NextVFirst(moniker, table, colNames, values, count) : engine.NextVFirst(moniker, table, colNames, values, count, index);
                case "ISqlServer.NextV": return index == null ? engine.NextV(moniker, table, colNames, values, count) : engine.NextV(moniker, table, colNames, values, count, index);
                case "ISqlServer.PrevVFirst": return index == null ? engine.PrevVFirst(moniker, table, colNames, values, count) : engine.PrevVFirst(moniker, table, colNames, values, count, index);
                case "ISqlServer.PrevV": return index == null ? engine.PrevV(moniker, table, colNames, values, count) : engine.PrevV(moniker, table, colNames, values, count, index);
                case "ISqlServer.Query": return engine.Query(moniker, table, colNames, values);
                default:
                    throw new ArgumentException("Neznámá funkce " + function, "function");
            }
        }
    }
}
