/*
 * Keeps one process-wide Firebird connection and an optional shared transaction in static members,
 * which the persistors use. Callers call Instance first, then call Connect when Connected reports
 * false, and run commands on Connection with Transaction. They end with Disconnect, which commits
 * and clears any stored transaction before closing.
 */
using FirebirdSql.Data.FirebirdClient;
using System;
using System.IO;
using ECommunication;
using System.Diagnostics;


namespace ECommunicationFirebirdPersistor
{
	public class Connector
	{
		public static FbConnection Connection;
		public static FbTransaction Transaction{get;set;}

		private Connector()
		{
		}

		/// <summary>
		/// Only the first call builds the connection, so a connection string passed later is
		/// ignored. With a debugger attached and no string given, server and path come from an ini
		/// file in the working directory, with defaults for missing keys.
		/// </summary>
		public static FbConnection Instance(FbTransaction transaction = null, string connectionString="")
		{
			if (Connection == null)
			{
				Connection = new FbConnection();
                if (Debugger.IsAttached && connectionString == string.Empty)
                {
                    ECommunication.IniFile ini = new IniFile(".\\Galnobex.ini");
                    string server = ini.IniReadValue("Data","Server");
                    if (server == string.Empty) server = "localhost/3050";
                    string path = ini.IniReadValue("Data","Path");
                    if (path == string.Empty) path = @"c:\VYVOJLOC.fdb";
                    string username = "SYSDBA";
                    string password = "masterkey";
                    connectionString = string.Format("User={0};Password={1};Database={2};DataSource={3};Dialect=3;Charset=WIN1250;ServerType=0;",
                    username, password, path, server);
                }
                Connection.ConnectionString = connectionString;
            }
			// A null argument keeps whatever transaction is already stored.
			if (transaction != null)
				Transaction = transaction;
            return Connection;
		}

		public static bool Connected()
		{
			return Connection.State != System.Data.ConnectionState.Closed && Connection.State != System.Data.ConnectionState.Broken;
		}

		public static bool Connect()
		{
			try
			{
				Connection.Open();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static bool Disconnect()
		{
			try
			{
				if (Transaction != null)
				{
					Transaction.Commit();
					Transaction = null;
				}
				Connection.Close();
				return (Connection.State == System.Data.ConnectionState.Closed) ? true : false;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
