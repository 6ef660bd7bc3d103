/*
 * Lets a COM client add, upsert and delete rows of the "WorkList" table in PostgreSQL, reaching
 * the Npgsql provider only through reflection and IDbConnection. Open must be called first; it
 * creates the single connection held in c and may add the "rtgtonika" trace listener that Close
 * later removes and closes. The bar-delimited COM methods turn up to ten variant arguments into
 * string arrays for the Internal methods, which build SQL text through XIDENT and XCONST and log
 * it. Every public operation reports failures as ApplicationErrNoException carrying one of the
 * Errors codes.
 */
namespace dialogfrmtools
{
	using System;
	using System.Reflection;
	using System.Data;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Diagnostics;
	using System.Configuration;
	using System.Globalization;

	using System.Text;

	using Dialog;


	[ComVisible(true),ClassInterface(ClassInterfaceType.AutoDual),Guid("61B5D4FE-D199-4981-8E51-12983DEE3EBB")]
	public class RtgTonikaConnector: IDisposable
	{
		/// <summary>
		/// Separator that yields an empty string the first time it is formatted and the separator
		/// after that, so a loop can prefix every item; with "," and columns a, b the loop produces
		/// "a","b" without a leading comma.
		/// </summary>
		public class S
		{
			bool first;
			string sep;
			public S(string separator)
			{
				this.sep = separator;
				this.first = true;
			}
			public override string ToString()
			{
				string rval;
				if(this.first)
				{
					this.first = false;
					rval = "";
				}
				else
				{
					rval = this.sep;
				}
				return rval;
			}
		}
		/// <summary>
		/// Short error numbers passed to ApplicationErrNoException so COM callers can tell failure
		/// kinds apart.
		/// </summary>
		public enum Errors: short
		{
			errNoError = (short)0,
			ArgumentException = (short)1, 
			InvalidOperationException = (short)2,
			NpgsqlAssemblyNotFound = (short)3,
			NpgsqlException = (short)4,
			UnexpectedException = (short)5
		}
		/// <summary>
		/// The one open connection, null while closed; Open refuses to run while it is set and
		/// Close clears it.
		/// </summary>
		IDbConnection c;

		/// <summary>
		/// Fails with InvalidOperationException code if a connection already exists, so Close is
		/// needed before opening again.
		/// </summary>
		[DispId(1)]
		public void Open(string connectionString)
		{
			try
			{
				if(c!=null)
				{
					throw new InvalidOperationException("Spojení je již otevřeno.");
				}
				// Logging is enabled only when the application config has a "RtgTonikaLog"
				// setting; the file is appended to with shared read/write and auto-flush, so each
				// trace line reaches disk at once.
				string logfile = System.Configuration.ConfigurationSettings.AppSettings["RtgTonikaLog"];
				if(logfile!=null)
				{
					TraceListener old = Trace.Listeners["rtgtonika"];
					if(old!=null)
					{
						Trace.Listeners.Remove("rtgtonika");
						old.Close();
					}
					FileStream fl = new System.IO.FileStream(logfile, System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
					StreamWriter sw = new StreamWriter(fl);
					sw.AutoFlush = true;
					Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(sw, "rtgtonika"));
				}
				// Tries the exact Npgsql assembly first and falls back to a partial-name load only
				// when that file is missing; if both fail, the ApplicationErrNoException raised
				// here passes through the outer handler unchanged.
				Assembly assembly;
				try
				{
					assembly = Assembly.Load("Npgsql, Version=0.7.0.0, Culture=neutral, PublicKeyToken=5d8b90d52f46fda7, Custom=null");
				}
				catch(FileNotFoundException)
				{
					assembly = Assembly.LoadWithPartialName("Npgsql, PublicKeyToken=5d8b90d52f46fda7");
					if(assembly == null)
					{
						throw new ApplicationErrNoException("Nepodařilo se zavést do pamněti .NET connector na PostgreSQL server.\nNainstalujte do tohoto počítače \"PostgreSQL .NET Data Provider 0.7\"\nInstalační balíček je možné získat například z \nhttp://ftp.cz.postgresql.org/projects/gborg/npgsql/stable/Npgsql-0.7-ms.net1.1-installer.zip",(short)RtgTonikaConnector.Errors.NpgsqlAssemblyNotFound);
					}
				}
				// The connection is created by type name and used only through IDbConnection, so
				// this class needs no compile-time reference to Npgsql.
				Type type = assembly.GetType("Npgsql.NpgsqlConnection");
				IDbConnection conn = (IDbConnection)Activator.CreateInstance(type);
				conn.ConnectionString = connectionString;
				conn.Open();
				c = conn;
			}
			catch(Dialog.ApplicationErrNoException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw;
			}
			catch(InvalidOperationException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.InvalidOperationException,e); 
			}
			catch(ArgumentException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.ArgumentException,e); 
			}
			catch(Exception e)
			{
				// Npgsql exceptions are recognised by full type name because the type is not
				// referenced at compile time.
				if(IsNpgsqlException(e))
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.NpgsqlException,e);
				}
				else
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.UnexpectedException,e);
				}
			}
		}

		/// <summary>
		/// Throws a plain InvalidOperationException when nothing is open; otherwise closes the
		/// connection and detaches the log listener added by Open.
		/// </summary>
		[ DispId(2)]
		public void Close()
		{
			if(c==null)
			{
				throw new InvalidOperationException("Spojení na databázi není otevřené.");
			}
			c.Close();
			c = null;
			// Closing the listener closes its writer and the log file opened in Open.
			TraceListener l = Trace.Listeners["rtgtonika"];
			if(l!=null)
			{
				Trace.Listeners.Remove("rtgtonika");
				l.Close();
			}
		}
		#region Method InsertPacient with implementation hider
		/// <summary>
		/// COM entry point: columnsBarDelim names the columns, for example "A|B", and val0 onward
		/// supply their values in the same order; idWL is added by InsertPacientInternal.
		/// </summary>
		[ DispId(7)]
		public void InsertPacient(string idWl, string columnsBarDelim,
									[Optional]object val0,
									[Optional]object val1,
									[Optional]object val2,
									[Optional]object val3,
									[Optional]object val4,
									[Optional]object val5,
									[Optional]object val6,
									[Optional]object val7,
									[Optional]object val8,
									[Optional]object val9)
		{
			string[] cols = columnsBarDelim.Split('|');
			string[] vals = new string[cols.Length];
			// Fall-through from the column count down to case 1 fills vals from the last index to
			// index 0; three columns fill vals[2], vals[1] and vals[0] from val2, val1 and val0.
			// An empty string splits into one column.
			switch(cols.Length)
			{
				case 10:
					vals[9] = val9.ToString();
					goto case 9;
				case 9:
					vals[8] = val8.ToString();
					goto case 8;
				case 8:
					vals[7] = val7.ToString();
					goto case 7;
				case 7:
					vals[6] = val6.ToString();
					goto case 6;
				case 6:
					vals[5] = val5.ToString();
					goto case 5;
				case 5:
					vals[4] = val4.ToString();
					goto case 4;
				case 4:
					vals[3] = val3.ToString();
					goto case 3;
				case 3:
					vals[2] = val2.ToString();
					goto case 2;
				case 2:
					vals[1] = val1.ToString();
					goto case 1;
				case 1:
					vals[0] = val0.ToString();
					break;
				// More than ten columns is rejected here, before InsertPacientInternal's handler,
				// so the caller receives a plain ArgumentException.
				default:
					throw new ArgumentException("Maximální počet sloupců je zatím 10.");
			}
			InsertPacientInternal(idWl, cols, vals);
		}

		/// <summary>
		/// Inserts one row whose "idWL" is idWl followed by the given columns; with idWl "7",
		/// column Name and value Ann the text is INSERT INTO "public"."WorkList" ("idWL","Name")
		/// VALUES (E'\x37',E'\x41\x6E\x6E').
		/// </summary>
		[ ComVisible(false)]
		public void InsertPacientInternal(string idWl, string[] columns, string[] values)
		{
			try
			{
				if(c==null) 
					throw new InvalidOperationException("Spojení na databázi není otevřené.");
				if(columns.Length != values.Length)
					throw new ArgumentException("Počet sloupců neodpovídá počtu hodnot","values");
				using(IDbCommand cmd = c.CreateCommand())
				{
					StringBuilder sql = new StringBuilder();
					sql.Append("INSERT INTO \"public\".\"WorkList\" (\"idWL\""); //pro konstantu se pouziva E''
					foreach(string col in columns)
					{
						sql.AppendFormat(",\"{0}\"", XIDENT(col));
					}
					sql.AppendFormat(") VALUES ({0}", XCONST(idWl));
					foreach(string val in values)
					{
						sql.AppendFormat(",{0}", XCONST(val));
					}
					sql.Append(")");
					cmd.CommandText = sql.ToString();
					Trace.WriteLine(DateTime.Now.ToString("s")+" SQL: "+cmd.CommandText);
					int c = cmd.ExecuteNonQuery();
					Trace.WriteLine(DateTime.Now.ToString("s")+" COUNT: "+c);
					// Exactly one inserted row is expected; any other count triggers a trace
					// assertion.
					Trace.Assert(c==1,String.Format("Nebyl zalozen radek sql:{0}",cmd.CommandText));
				}
			}
			catch(Dialog.ApplicationErrNoException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw;
			}
			catch(System.InvalidOperationException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.InvalidOperationException,e); 
			}
			catch(System.ArgumentException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.ArgumentException,e); 
			}
			catch(System.Exception e)
			{
				if(IsNpgsqlException(e))
				{
					// PostgreSQL error 23505 is a unique violation, meaning the idWl row already
					// exists; this exception is thrown from inside the catch, so it leaves the
					// method unlogged and unwrapped.
					if(e.Message.StartsWith("ERROR: 23505") || e.Message.StartsWith("23505:"))
					{
						throw new InvalidOperationException(
							string.Format(
							"Nebylo možné založit novou žádanku s číslem \"{0}\". Žádanka s tímto číslem je již v RTG založena.\n{1}",
							idWl,
							e.Message),
							e);
					}
					else
					{
						Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
						throw new ApplicationErrNoException(e.Message,(short)Errors.NpgsqlException,e);
					}
				}
				else
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.UnexpectedException,e);
				}
			}
		}
		#endregion

		#region Method KillPacient with implementation hider
		/// <summary>
		/// Deletes rows whose "idWL" equals idWl and returns the affected count, 0 when none
		/// matched. The local c shadows the connection field, hence this.c below.
		/// </summary>
		[ DispId(5)]
		public int KillPacient(string idWl)
		{
			int c = 0;
			try
			{
				if(this.c==null) 
					throw new InvalidOperationException("Spojení na databázi není otevřené.");
				using(IDbCommand cmd = this.c.CreateCommand())
				{
					StringBuilder sql = new StringBuilder();
					sql.AppendFormat("DELETE FROM \"public\".\"WorkList\" WHERE \"idWL\"={0}", XCONST(idWl));
					cmd.CommandText = sql.ToString();
					Trace.WriteLine(DateTime.Now.ToString("s")+" SQL: "+cmd.CommandText);
					c = cmd.ExecuteNonQuery();
					Trace.WriteLine(DateTime.Now.ToString("s")+" COUNT: "+c);
				}
			}
			catch(Dialog.ApplicationErrNoException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw;
			}
			catch(InvalidOperationException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.InvalidOperationException,e); 
			}
			catch(ArgumentException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.ArgumentException,e); 
			}
			catch(Exception e)
			{
				if(IsNpgsqlException(e))
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.NpgsqlException,e);
				}
				else
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.UnexpectedException,e);
				}
			}
			return c;
		}
		#endregion

		#region Method SetPacient with implementation hider
		/// <summary>
		/// COM entry point for an insert-or-update; the first name in columnsBarDelim must be idWL
		/// and val0 its value, the switch works as in InsertPacient.
		/// </summary>
		[ DispId(4)]
		public void SetPacient(string columnsBarDelim, 
									[Optional]object val0,
									[Optional]object val1,
									[Optional]object val2,
									[Optional]object val3,
									[Optional]object val4,
									[Optional]object val5,
									[Optional]object val6,
									[Optional]object val7,
									[Optional]object val8,
									[Optional]object val9)
		{
			string[] cols = columnsBarDelim.Split('|');
			string[] vals = new string[cols.Length];
			switch(cols.Length)
			{
				case 10:
					vals[9] = val9.ToString();
					goto case 9;
				case 9:
					vals[8] = val8.ToString();
					goto case 8;
				case 8:
					vals[7] = val7.ToString();
					goto case 7;
				case 7:
					vals[6] = val6.ToString();
					goto case 6;
				case 6:
					vals[5] = val5.ToString();
					goto case 5;
				case 5:
					vals[4] = val4.ToString();
					goto case 4;
				case 4:
					vals[3] = val3.ToString();
					goto case 3;
				case 3:
					vals[2] = val2.ToString();
					goto case 2;
				case 2:
					vals[1] = val1.ToString();
					goto case 1;
				case 1:
					vals[0] = val0.ToString();
					break;
				default:
					throw new ArgumentException("Maximální počet sloupců je zatím 10.");
			}
			SetPacientInternal(cols, vals);
		}

		/// <summary>
		/// Upsert keyed by values[0]: inside a serializable transaction it locks the row if
		/// present, then updates every other column or inserts a new row with all columns, and
		/// commits only after that statement succeeds.
		/// </summary>
		[ ComVisible(false)]
		public void SetPacientInternal(string[] columns, string[] values)
		{
			try
			{
				if(c==null) 
					throw new InvalidOperationException("Spojení na databázi není otevřené.");
				if(columns.Length != values.Length)
					throw new ArgumentException("Počet sloupců neodpovídá počtu hodnot","values");

				// The key check is case-insensitive and culture-invariant, so "IDWL" also passes.
				if(columns.Length==0 || String.Compare(columns[0], "idWL", true, CultureInfo.InvariantCulture) != 0 )
				    throw new ArgumentException("Počet sloupců musí být více než 1 a první sloupec musí být \"idWL\".");
				using(IDbTransaction t = c.BeginTransaction(IsolationLevel.Serializable))
				{
					object existsFlag;
					using(IDbCommand cmd = c.CreateCommand())
					{
						StringBuilder sql = new StringBuilder();
						// FOR UPDATE locks an existing row until the transaction ends, so no other
						// session can change it between this check and the write below.
						sql.AppendFormat("SELECT 0 FROM \"public\".\"WorkList\" WHERE \"idWL\"={0} FOR UPDATE",XCONST(values[0]));
						cmd.CommandText = sql.ToString();
						Trace.WriteLine(DateTime.Now.ToString("s")+" SQL: "+cmd.CommandText);
						existsFlag = cmd.ExecuteScalar();
						Trace.WriteLine(DateTime.Now.ToString("s")+" EXISTSFLAG: "+(existsFlag==null?null:existsFlag.ToString()));
					}
					// ExecuteScalar returns null when the select finds no row; DBNull is treated
					// the same way.
					if(existsFlag == null | Object.Equals(existsFlag,DBNull.Value)) //Pokud neexistuje radek, pak se zalozi novy
					{
						using(IDbCommand cmd = c.CreateCommand())
						{
							StringBuilder sql = new StringBuilder();
							sql.Append("INSERT INTO \"public\".\"WorkList\" (");
							S sep1 = new S(",");
							foreach(string col in columns)
							{
								sql.AppendFormat("{0}\"{1}\"", sep1, XIDENT(col));
							}
							sql.Append(") VALUES (");
							S sep2 = new S(",");
							foreach(string val in values)
							{
								sql.AppendFormat("{0}{1}", sep2, XCONST(val));
							}
							sql.Append(")");
							cmd.CommandText = sql.ToString();
							Trace.WriteLine(DateTime.Now.ToString("s")+" SQL: "+cmd.CommandText);
							int c = cmd.ExecuteNonQuery();
							Trace.WriteLine(DateTime.Now.ToString("s")+" COUNT: "+c);
							Trace.Assert(c==1,String.Format("Nebyl zalozen radek sql:{0}",cmd.CommandText));
						}
					}
					else //V opacnem pripade se provede update
					{
						StringBuilder sql = new StringBuilder();
						sql.Append("UPDATE \"public\".\"WorkList\" SET ");
						S sep = new S(", ");
						// Index 0 is skipped because the key column is used only in the WHERE
						// clause.
						for(int i=1; i< values.Length; i++)
						{
							string col = XIDENT(columns[i]);
							string val = XCONST(values[i]);
							sql.AppendFormat("{0}\"{1}\"={2}", sep, col, val);
						}
						sql.AppendFormat(" WHERE \"idWL\"={0}", XCONST(values[0]));
						using(IDbCommand cmd = c.CreateCommand())
						{
							cmd.CommandText = sql.ToString();
							Trace.WriteLine(DateTime.Now.ToString("s")+" SQL: "+cmd.CommandText);
							int c = cmd.ExecuteNonQuery();
							Trace.WriteLine(DateTime.Now.ToString("s")+" COUNT: "+c);
							Trace.Assert(c <= 1,String.Format("Bylo upraveno vice radku sql:{0}",cmd.CommandText));
						}
					}
					// Reached only if both statements succeed; an exception leaves the using block
					// without committing.
					t.Commit();
				}
			}
			catch(Dialog.ApplicationErrNoException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw;
			}
			catch(InvalidOperationException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.InvalidOperationException,e); 
			}
			catch(ArgumentException e)
			{
				Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
				throw new ApplicationErrNoException(e.Message,(short)Errors.ArgumentException,e); 
			}
			catch(Exception e)
			{
				if(IsNpgsqlException(e))
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.NpgsqlException,e);
				}
				else
				{
					Trace.WriteLine(DateTime.Now.ToString("s") + " "+e.ToString());
					throw new ApplicationErrNoException(e.Message,(short)Errors.UnexpectedException,e);
				}
			}
		}
		#endregion

		[Obsolete]
		static string NORM(string constatnt)
		{
			return constatnt.Replace("'", "''");
		}

		/// <summary>
		/// NpgsqlException or a subclass of it: later Npgsql versions raise server errors as
		/// PostgresException, whose message starts with the SQLSTATE ("23505: ...").
		/// </summary>
		static bool IsNpgsqlException(Exception e)
		{
			for(Type t = e.GetType(); t != null; t = t.BaseType)
			{
				if(t.FullName == "Npgsql.NpgsqlException")
					return true;
			}
			return false;
		}

		/// <summary>
		/// Doubles embedded double quotes so the name can sit inside a quoted identifier; a"b
		/// becomes a""b.
		/// </summary>
		static string XIDENT(string identifier)
		{
			return identifier == null ? identifier : identifier.Replace("\"", "\"\"");
		}

		/// <summary>
		/// Writes the value as a PostgreSQL escape string of UTF-8 bytes in hex, so no character of
		/// the input appears literally; "Ab" becomes E'\x41\x62' and "" becomes E''. A null value
		/// throws ArgumentNullException, which callers map to the ArgumentException code.
		/// </summary>
		static string XCONST(string constant)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("E'");
			byte[] buff = System.Text.Encoding.UTF8.GetBytes(constant);
			foreach(byte b in buff)
			{
				sb.AppendFormat(@"\x{0:X2}",b);
			}
			sb.Append("'");
			return sb.ToString();
		}

		/// <summary>
		/// Calls Close only when a connection is open, so disposing a closed object does not throw.
		/// </summary>
		[ DispId(6)]
		public void Dispose()
		{
			if(c!=null)
			{
				Close();
			}
		}
	}
}
