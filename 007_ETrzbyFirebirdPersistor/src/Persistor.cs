/*
 * Implements IPersistor on Firebird, storing receipt rows (EET2_TRZBA), the message rows tied to
 * them (EET2_ZPRAVARECORD), their warning rows (EET2_VAROVANIRECORD), certificates and certificate
 * rules. Every public method except GetTenants resolves its Tenant to a connection string through
 * GetConnectionString and passes it to an internal static twin. That twin opens its own unpooled
 * connection, runs its SQL inside one explicit transaction and commits. Connection strings come
 * from parsing the tenant's AisUrl and are cached in a static dictionary shared by all instances.
 * Each cache miss also records the tenant in the shared TenantsHistory, which GetTenants reads
 * back and the finalizer saves. Message saves look up their receipt's id and warning saves look up
 * their message's id by subselect, so a receipt must be saved before its messages and a message
 * before its warnings.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Serialization;
using System.Diagnostics;

using ETrzbyServer;
using ETrzbyServer.Persistence;
using System.Security.Principal;
using System.Collections.Generic;
using FirebirdSql.Data.FirebirdClient;

namespace ETrzbyFirebirdPersistor
{
    /// <summary>
    /// Firebird persistor for ETrzbyServer 
    /// </summary>
    public class Persistor : IPersistor
    {
        private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(Persistor).Name.ToLowerInvariant(), "Protokoluje rozhrani " + typeof(Persistor).ToString(), "1");

        /// <summary>
        /// Shared by every instance: GetConnectionString adds to it on cache misses, GetTenants
        /// reads it, and the finalizer of any instance saves it.
        /// </summary>
        private static TenantsHistory th = new TenantsHistory("TenantsHistory.xml");

		/// <summary>
		/// Placeholders in order: user name, password, database path, host, port. This differs from
		/// the out-parameter order of parse_dbName. With Pooling=false each FbConnection opened
		/// here makes a fresh server connection, and disposing it closes that connection.
		/// </summary>
		private const string _ConnectionStringMask_Port_User_Pass = "Username={0};Password={1};Database={2};Datasource={3};Port={4};Dialect=3;Charset=WIN1250;Pooling=false;MinPoolSize=0;MaxPoolSize=10;ServerType=0";

		private class TenantEqualityComparer : IEqualityComparer<Tenant>
		{
			public bool Equals(Tenant x, Tenant y)
			{
				return
					StringComparer.OrdinalIgnoreCase.Equals(x.AisType, y.AisType) &&
					StringComparer.OrdinalIgnoreCase.Equals(x.AisUrl, y.AisUrl);
			}
			/// <summary>
			/// Each part is hashed case-insensitively, so tenants that Equals calls equal also hash
			/// equally. StringComparer.GetHashCode throws ArgumentNullException for null, so a
			/// tenant with a null AisType or AisUrl cannot be looked up in the cache.
			/// </summary>
			public int GetHashCode(Tenant obj)
			{
				return
					StringComparer.OrdinalIgnoreCase.GetHashCode(obj.AisType) ^
					StringComparer.OrdinalIgnoreCase.GetHashCode(obj.AisUrl);
			}
		}
		/// <summary>
		/// Keyed through TenantEqualityComparer. Every read and write happens under a lock on the
		/// dictionary itself, because instances may call GetConnectionString from several threads.
		/// </summary>
		private static readonly Dictionary<Tenant, string> _connStrCache = new Dictionary<Tenant, string>(new TenantEqualityComparer());

		/// <summary>
		/// Runs when the garbage collector finalizes an instance, at a time nobody controls and on
		/// the finalizer thread. Because th is static, each finalized instance saves the whole
		/// shared history, and several instances mean several saves.
		/// </summary>
		~Persistor()
		{
			th.Save();
        }

        private static string decodeString(string str, out string sRet)
        {
            sRet = "<ETRZBY_DB_PASSWORD>";
            return sRet;
        }

        private static void parse_dbName(string dbName, out string database, out string datasource, out int port)
        {
			// A whitespace-only string is rejected the same way as null, with
			// ArgumentNullException.
			if (string.IsNullOrWhiteSpace(dbName))
			{
				throw new ArgumentNullException("dbName");
			}

			database = "";
			datasource = "";				
			port = 0;

            string regex_patter = @"^firebird://(?<datasource>[^/]+)/(?<port>[^:]+):(?<database>[^?]+?)/?(\?.*)?$";
			Match m = Regex.Match(dbName, regex_patter, RegexOptions.IgnoreCase);
			if(!m.Success)
			{
				// Replace is used instead of string.Format because the message holds literal
				// braces such as {machine}, which string.Format would reject with a
				// FormatException.
				throw new ArgumentException("AisUrl '{0}' has invalid format. Required format is firebird://{machine}/{port}:{database}".Replace("{0}", dbName));
			}

			// UrlDecode turns %xx escapes back into characters and also turns '+' into a space. A
			// literal plus in a host or path must therefore be written as %2B.
			datasource = HttpUtility.UrlDecode(m.Result("${datasource}"));
			database = HttpUtility.UrlDecode(m.Result("${database}"));
            // int.Parse throws FormatException for a non-numeric port such as "abc" and
            // OverflowException for one beyond Int32.
            port = int.Parse(HttpUtility.UrlDecode(m.Result("${port}")));
        }

        /// <summary>
        /// Supplies the password that CreateConnectionString uses when the caller passes an empty
        /// one; the value comes back through decodeString's out parameter.
        /// </summary>
        private static string getETRZBYPwd()
        {
            string sRet;
            decodeString("Bcnr8ehmGwheuxF0YTsEgg==", out sRet);
            return sRet;
        }

        /// <summary>
        /// Only the exact empty string triggers the defaults: user "ETRZBY" and the password from
        /// getETRZBYPwd. A null user or password is passed through, and string.Format renders it as
        /// empty text.
        /// </summary>
        private static string CreateConnectionString(string AisUrl, string username="", string password="")
		{
            string database, datasource;
            int port;
            parse_dbName(AisUrl, out database, out datasource, out port);
            return string.Format(
                _ConnectionStringMask_Port_User_Pass,
                username == "" ? "ETRZBY" : username,
                password == "" ? getETRZBYPwd() : password,
                database,
                datasource,
                port
                );
		}

		/// <summary>
		/// Returns the connection string for a tenant, building and caching it on first use. Each
		/// public tenant-based method goes through here before touching the database.
		/// </summary>
		internal static string GetConnectionString(Tenant tenant)
		{
			string value = null;
			lock(_connStrCache)
			{
				// Fast path: a cached entry returns at once without parsing or touching the
				// history.
				if (_connStrCache.TryGetValue(tenant, out value)) { return value; }
			}
			// Built outside the lock, so two threads missing at the same moment may both parse and
			// both reach the history call. Both compute the same string from the same AisUrl. An
			// invalid AisUrl throws here, so it is neither recorded nor cached, and every later
			// call parses it again.
			value = CreateConnectionString(tenant.AisUrl, "", "");

            // The tenant is recorded only on a cache miss, so in one process a tenant is normally
            // added once, on its first successful lookup.
            th.AddTenantHistory(tenant.AisType, tenant.AisUrl);

			lock (_connStrCache)
			{
				// The indexer overwrites instead of throwing, so a second thread storing the same
				// key after a concurrent miss does no harm.
				_connStrCache[tenant] = value;
			}
			return value;
        }
		/// <summary>
		/// Deletes the receipt row matching one GUID. The WHERE clause and its parameters both come
		/// from the same DbTrzbaFilterHelper, so their parameter names agree.
		/// </summary>
		internal static void DeleteTrzbaRecord(string cnString, Guid guidTrzba)
		{
			string sql = "DELETE FROM EET2_TRZBA ";
			var helper = new DbTrzbaFilterHelper(new DbTrzbaFilter
			{
				GUID = guidTrzba,
			});
			sql += helper.CreateWhereClause();

			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						// Must run after the WHERE text is built from the same helper, because the
						// command text refers to the parameters it adds.
						helper.CreateSqlParameters(cmd);
						cmd.ExecuteNonQuery();
					}
					tran.Commit();
				}
			}
		}
		/// <summary>
		/// Like every tenant-based public method here, this only resolves the cached connection
		/// string and delegates to the internal static version of the same operation.
		/// </summary>
		public void DeleteTrzbaRecord(Tenant tenant, Guid guidTrzba, object state)
		{
			DeleteTrzbaRecord(GetConnectionString(tenant), guidTrzba);
		}

		/// <summary>
		/// The tenants come from the shared TenantsHistory, which GetConnectionString fills, not
		/// from any database query.
		/// </summary>
		public Tenant[] GetTenants(object state)
		{
			List<Tenant> tenants = new List<Tenant>();
			foreach (string[] t in th.GetTenantsHistoryList()) {
				// The first element of each history entry goes to the Tenant constructor's first
				// argument and the second to its second.
				Tenant tenant = new Tenant(t[0], t[1]);
				tenants.Add(tenant);
				}
			
			return tenants.ToArray();
		}
		/// <summary>
		/// Returns one element per distinct value of a single EET2_TRZBA column, sorted by that
		/// column, optionally narrowed by a filter.
		/// </summary>
		private static T[] LoadDistinctTrzbaFieldList<T>(string cnString, string columnName, DbTrzbaFilter filter)
		{
			// columnName is inserted into the SQL text itself rather than bound as a parameter. It
			// is also the name used to read each row, so it must be a plain column name. The
			// callers here pass fixed literals only.
			string sql = string.Format(
				"SELECT distinct {0} FROM EET2_TRZBA ",
				columnName);
			DbTrzbaFilterHelper helper = null;
			if (filter != null)
			{
				helper = new DbTrzbaFilterHelper(filter);
				// The line break keeps the WHERE clause apart from the ORDER BY appended next,
				// whatever text the helper ends with.
				sql += helper.CreateWhereClause() + "\r\n";
			}
			sql += string.Format("order by {0}", columnName);

			List<T> list = new List<T>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						if (helper != null)
						{
							helper.CreateSqlParameters(cmd);
						}
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								T val = default(T);
								// A NULL in the column becomes default(T): null for string, 0 for
								// int. For example, rows with id_jednotky NULL and 5 give { 0, 5 }
								// in LoadIdProvozovna.
								if (reader[columnName] != null && !(reader[columnName] is DBNull))
								{
									// This is an unboxing cast, so the provider's value must
									// already be exactly of type T. An id_jednotky value that came
									// back as Int64 would throw InvalidCastException for T = int.
									val = (T)reader[columnName];
								}
								list.Add(val);
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// Distinct authuser values across all receipts, with no filter.
		/// </summary>
		internal static string[] LoadAuthUser(string cnString)
		{
			return LoadDistinctTrzbaFieldList<string>(
				cnString,
				"authuser",
				null);
		}
		public string[] LoadAuthUser(Tenant tenant, object state)
		{
			return LoadAuthUser(
				GetConnectionString(tenant));
		}
		/// <summary>
		/// Distinct eic_popl values across all receipts; the public LoadEic calls this.
		/// </summary>
		internal static string[] LoadDic(string cnString)
		{
			return LoadDistinctTrzbaFieldList<string>(
				cnString,
				"eic_popl",
				null);
		}
		public string[] LoadEic(Tenant tenant, object state)
		{
			return LoadDic(
				GetConnectionString(tenant));
		}
		/// <summary>
		/// Distinct id_pokl values for receipts matching both the given eic_popl and id_jednotky;
		/// the helper decides what a null dic or id does to the WHERE clause.
		/// </summary>
		internal static string[] LoadIdPokladna(string cnString, string dic, int? id_provozovna)
		{
			return LoadDistinctTrzbaFieldList<string>(
				cnString,
				"id_pokl",
				new DbTrzbaFilter
				{
					eic_popl = dic,
					id_jednotky = id_provozovna,
				});
		}
		public string[] LoadIdPokladna(Tenant tenant, string dic, int? id_provozovna, object state)
		{
			return LoadIdPokladna(
				GetConnectionString(tenant),
				dic, id_provozovna);
		}
		/// <summary>
		/// Distinct id_jednotky values for one eic_popl, read as int; the public LoadIdJednotky
		/// calls this.
		/// </summary>
		internal static int[] LoadIdProvozovna(string cnString, string dic)
		{
			return LoadDistinctTrzbaFieldList<int>(
				cnString,
				"id_jednotky",
				new DbTrzbaFilter
				{
					eic_popl = dic,
				});

		}
		public int[] LoadIdJednotky(Tenant tenant, string dic, object state)
		{
			return LoadIdProvozovna(
				GetConnectionString(tenant),
				dic);
		}
		/// <summary>
		/// Reads every row of EET2_CERTIFICATERULE, with no filter, into a new
		/// DbServerConfiguration. Each row is filled by DbCertificateRuleRecord.Fill, which sees
		/// the columns listed in this select.
		/// </summary>
		internal static DbServerConfiguration LoadServerConfiguration(string cnString)
		{
			const string selec = @"
                SELECT 
                   certthumbprint, 
                   certissuer,
                   certserial,
                   certsubject,
                   certnotafter,
                   certfriendlyname,
                   eic_popl, 
                   id_jednotky, 
                   id_pokl
                FROM
                   EET2_CERTIFICATERULE
                ";
			DbServerConfiguration cfg = new DbServerConfiguration();

			int maxTS = 0;
			int count=0;
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								DbCertificateRuleRecord rule = new DbCertificateRuleRecord();
								rule.Fill(reader);
								count++;
								cfg.CertificateRules.Add(rule);
							}
						}
					}
					tran.Commit();
				}
			}
			// The tag records how many rules were read; for example, three rows give a tag
			// starting "Count=3;". It is formatted with the invariant culture so the digits don't
			// depend on the thread's culture.
			cfg.Tag = string.Format(
				CultureInfo.InvariantCulture,
				"Count={0};MaxTS={1}",
				count,
				maxTS);

			return cfg;
		}
		public DbServerConfiguration LoadServerConfiguration(Tenant tenant, object state)
		{
			return LoadServerConfiguration(
				GetConnectionString(tenant));
		}
		/// <summary>
		/// Loads full receipt rows. The column list is exactly what DbTrzbaRecord.Fill gets to
		/// read. There is no ORDER BY, so row order is whatever Firebird returns.
		/// </summary>
		internal static DbTrzbaRecord[] LoadTrzbaRecords(string cnString, DbTrzbaFilter filter)
		{
			const string selec = @"
                select 
                  guid,
                  overeni,
                  eic_popl,
                  eic_poverujiciho,
                  povereni_vice_popl,
                  id_jednotky,
                  id_pokl,
                  porad_cis,
                  dat_trzby,
                  celk_trzba,
                  urceno_cerp_zuct,
                  cerp_zuct,
                  pok,
                  dat_prij,
                  usetestportal,
                  created,
                  closed,
                  suspended,
                  authuser,
                  clientmachinename,
                  certthumbprint
                FROM
                    EET2_TRZBA
                ";
			DbTrzbaFilterHelper helper = null;
			string sql = selec;
			// A null filter adds no WHERE clause and returns every receipt in the table.
			if (filter != null)
			{
				helper = new DbTrzbaFilterHelper(filter);
				sql += helper.CreateWhereClause();
			}

			List<DbTrzbaRecord> list = new List<DbTrzbaRecord>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						if (helper != null)
						{
							helper.CreateSqlParameters(cmd);
						}
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								DbTrzbaRecord record = new DbTrzbaRecord();
								record.Fill(reader);
								list.Add(record);
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		public DbTrzbaRecord[] LoadTrzbaRecords(Tenant tenant, DbTrzbaFilter filter, object state)
		{
			return LoadTrzbaRecords(GetConnectionString(tenant), filter);
		}

		/// <summary>
		/// Loads receipts one GUID at a time on one connection and one transaction. Results follow
		/// the order of the input array. A GUID with no row adds nothing, and a GUID listed twice
		/// yields its row twice.
		/// </summary>
		internal static DbTrzbaRecord[] LoadTrzbaRecordsByGuids(string cnString, Guid[] guids)
		{
			// Null or empty input returns an empty array without opening a connection.
			if (guids == null || guids.Length < 1)
			{
				return new DbTrzbaRecord[] { };
			}

			const string selec = @"
                select 
                  guid,
                  overeni,
                  eic_popl,
                  eic_poverujiciho,
                  povereni_vice_popl,
                  id_jednotky,
                  id_pokl,
                  porad_cis,
                  dat_trzby,
                  celk_trzba,
                  urceno_cerp_zuct,
                  cerp_zuct,
                  pok,
                  dat_prij,
                  usetestportal,
                  created,
                  closed,
                  suspended,
                  authuser,
                  clientmachinename,
                  certthumbprint
                FROM
                    EET2_TRZBA WHERE guid=@guid
                ";

			List<DbTrzbaRecord> list = new List<DbTrzbaRecord>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						// A single prepared command is reused for every GUID, with only its
						// parameter value changing between executions.
						foreach (Guid guid in guids)
						{
							// Clearing first keeps each execution bound to exactly one value;
							// otherwise a second parameter with the same name would be added on
							// each pass.
							cmd.Parameters.Clear();
							cmd.Parameters.AddWithValue("@GUID", guid);
							using (FbDataReader reader = cmd.ExecuteReader())
							{
								while (reader.Read())
								{
									DbTrzbaRecord record = new DbTrzbaRecord();
									record.Fill(reader);
									list.Add(record);
								}
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		public DbTrzbaRecord[] LoadTrzbaRecordsByGuids(Tenant tenant, Guid[] guids, object state)
		{
			return LoadTrzbaRecordsByGuids(GetConnectionString(tenant), guids);
		}
		/// <summary>
		/// Counts receipts matching the filter, or all receipts when the filter is null.
		/// </summary>
		internal static int LoadTrzbaRecordsCount(string cnString, DbTrzbaFilter filter)
		{
			string sql = "SELECT COUNT(*) FROM EET2_TRZBA ";
			DbTrzbaFilterHelper helper = null;
			if (filter != null)
			{
				helper = new DbTrzbaFilterHelper(filter);
				sql += helper.CreateWhereClause();
			}

			int count = 0;
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						if (helper != null)
						{
							helper.CreateSqlParameters(cmd);
						}
						var resObj = cmd.ExecuteScalar();
						// COUNT(*) comes back as a 64-bit integer. Any other result type leaves
						// count at 0. Convert.ToInt32 throws OverflowException if the count
						// exceeds Int32.MaxValue.
						if (resObj is Int64)
						{
							count = Convert.ToInt32(resObj);
						}
					}
					tran.Commit();
				}
			}
			return count;
		}
		public int LoadTrzbaRecordsCount(Tenant tenant, DbTrzbaFilter filter, object state)
		{
			return LoadTrzbaRecordsCount(
				GetConnectionString(tenant),
				filter);
		}
		/// <summary>
		/// Returns all warning rows attached to one message uuid, or an empty array when there are
		/// none.
		/// </summary>
		internal static DbVarovaniRecord[] LoadVarovaniRecords(string cnString, Guid uuid_zpravy)
		{
			const string selec = @"
                SELECT 
                  guid,
                  uuid_zpravy,
                  kod_varov,
                  varovani
                FROM
                    EET2_VAROVANIRECORD
                WHERE
                    uuid_zpravy=@uuid_zpravy
                ";
			List<DbVarovaniRecord> list = new List<DbVarovaniRecord>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						cmd.Parameters.AddWithValue("@uuid_zpravy", uuid_zpravy);
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								DbVarovaniRecord record = new DbVarovaniRecord();
								record.Fill(reader);
								list.Add(record);
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		public DbVarovaniRecord[] LoadVarovaniRecords(Tenant tenant, Guid uuid_zpravy, object state)
		{
			return LoadVarovaniRecords(GetConnectionString(tenant), uuid_zpravy);
		}
		internal static DbZpravaRecord[] LoadZpravaRecords(string cnString, Guid guidTrzba)
		{
			// guid_trzba is selected under the alias guid_trzba2, so DbZpravaRecord.Fill sees the
			// column by that name.
			const string selec = @"
                SELECT 
                  uuid_zpravy,
                  guid_trzba as guid_trzba2,
                  dat_odesl,
                  prvni_zaslani,
                  certthumbprint,
                  request,
                  response,
                  resp_type,
                  resp_uuid_zpravy,
                  resp_dat_prij,
                  resp_dat_odmit,
                  resp_pok,
                  resp_kod,
                  resp_chyba,
                  resp_test,
                  resp_exceptionmessage
                FROM
                    EET2_ZPRAVARECORD
                WHERE
                    guid_trzba=@guid_trzba
                ";
			List<DbZpravaRecord> list = new List<DbZpravaRecord>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						cmd.Parameters.AddWithValue("@guid_trzba", guidTrzba);
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								DbZpravaRecord record = new DbZpravaRecord();
								record.Fill(reader);
								list.Add(record);
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		/// <summary>
		/// Loads the message with the given uuid. It returns null when no row matches. If several
		/// rows match, each replaces the previous one, so the last row read is returned.
		/// </summary>
		internal static DbZpravaRecord LoadZpravaRecord(string cnString, Guid uuid_zpravy)
		{
			const string selec = @"
                SELECT 
                  uuid_zpravy,
                  guid_trzba as guid_trzba2,
                  dat_odesl,
                  prvni_zaslani,
                  certthumbprint,
                  request,
                  response,
                  resp_type,
                  resp_uuid_zpravy,
                  resp_dat_prij,
                  resp_dat_odmit,
                  resp_pok,
                  resp_kod,
                  resp_chyba,
                  resp_test,
                  resp_exceptionmessage
                FROM
                    EET2_ZPRAVARECORD
                WHERE
                    uuid_zpravy=@uuid_zpravy
                ";
			DbZpravaRecord record = null;
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						cmd.Parameters.AddWithValue("@uuid_zpravy", uuid_zpravy);
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							// No break: the loop reads to the end, and each row overwrites record.
							while (reader.Read())
							{
								record = new DbZpravaRecord();
								record.Fill(reader);
							}
						}
					}
					tran.Commit();
				}
			}
			return record;
		}
		public DbZpravaRecord LoadZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
		{
			return LoadZpravaRecord(
				GetConnectionString(tenant),
				uuid_zpravy);
		}
		public DbZpravaRecord[] LoadZpravaRecords(Tenant tenant, Guid guidTrzba, object state)
		{
			return LoadZpravaRecords(
				GetConnectionString(tenant),
				guidTrzba);
		}
		/// <summary>
		/// Counts the messages linked to one receipt GUID. It uses the same Int64 check as
		/// LoadTrzbaRecordsCount, so an unexpected result type gives 0.
		/// </summary>
		internal static int LoadZpravaRecordsCount(string cnString, Guid guidTrzba)
		{
			const string sql = "SELECT COUNT(*) FROM EET2_ZPRAVARECORD WHERE guid_trzba=@guid_trzba ";
			int count = 0;
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						cmd.Parameters.AddWithValue("@guid_trzba", guidTrzba);
						var resObj = cmd.ExecuteScalar();
						if (resObj is Int64)
						{
							count = Convert.ToInt32(resObj);
						}
					}
					tran.Commit();
				}
			}
			return count;
		}
		public int LoadZpravaRecordsCount(Tenant tenant, Guid guidTrzba, object state)
		{
			return LoadZpravaRecordsCount(
				GetConnectionString(tenant),
				guidTrzba);
		}
		private static T Get<T>(string name, string tag)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException("name");
			}
			if (!string.IsNullOrWhiteSpace(tag))
			{
				string pattern = @"(;|^)\s*{0}\s*=\s*(?<val>[^;]*)";
				pattern = pattern.Replace("{0}", Regex.Escape(name));
				Match m = Regex.Match(tag, pattern);
				if (m.Success)
				{
					string val = m.Result("${val}");
					object res;
					if (typeof(T) == typeof(Guid))
					{
						res = new Guid(val);
					}
					else
					{
						res = Convert.ChangeType(val, typeof(T), CultureInfo.InvariantCulture);
					}
					return (T)res;
				}
			}
			return default(T);
        }

		/// <summary>
		/// Replaces the whole certificate-rule table with the rules in configuration: every
		/// existing row is deleted, then each rule is inserted. The delete and the inserts share
		/// one transaction. A null configuration throws before any connection is opened.
		/// </summary>
		internal static void SaveServerConfiguration(string cnString, DbServerConfiguration configuration)
		{
			if (configuration == null)
			{
				throw new ArgumentNullException("configuration");
			}

			// No WHERE clause: every rule row goes, including rules absent from the new
			// configuration.
			string sqlDelete = @"DELETE FROM EET2_CERTIFICATERULE";

			const string sqlInsert = @"
                INSERT INTO EET2_CERTIFICATERULE(
                   certthumbprint, 
                   certissuer,
                   certserial,
                   certsubject,
                   certnotafter,
                   certfriendlyname,
                   eic_popl, 
                   id_jednotky, 
                   id_pokl
                )
                VALUES(
                   @certthumbprint, 
                   @certissuer,
                   @certserial,
                   @certsubject,
                   @certnotafter,
                   @certfriendlyname,
                   @eic_popl, 
                   @id_jednotky, 
                   @id_pokl
                )";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction t = conn.BeginTransaction())
				{
                    using (FbCommand cmdDelete = new FbCommand(sqlDelete, conn, t))
					{
						cmdDelete.ExecuteNonQuery();
					}
					// With a null or empty rule list only the delete runs, so committing leaves
					// EET2_CERTIFICATERULE empty.
					if (configuration.CertificateRules != null && configuration.CertificateRules.Count > 0)
					{
						configuration.CertificateRules.ForEach(record =>
						{
                            // A new command is built for each rule on the same connection and
                            // transaction. Any exception propagates out of ForEach before Commit
                            // is reached.
                            using (FbCommand cmd = new FbCommand(sqlInsert, conn, t))
							{
								cmd.Parameters.AddWithValue("@certthumbprint", record.CertThumbprint);
								cmd.Parameters.AddWithValue("@certissuer", record.CertIssuer);
								cmd.Parameters.AddWithValue("@certserial", record.CertSerial);
								cmd.Parameters.AddWithValue("@certsubject", record.CertSubject);
								cmd.Parameters.AddWithValue("@certnotafter", record.CertNotAfter);
								cmd.Parameters.AddWithValue("@certfriendlyname", record.CertFriendlyName);
								cmd.Parameters.AddWithValue("@eic_popl", record.eic_popl);
								cmd.Parameters.AddWithValue("@id_jednotky", record.id_jednotky);
								cmd.Parameters.AddWithValue("@id_pokl", record.id_pokl);
								cmd.ExecuteNonQuery();
							}
						});
					}
					// Reached only after the delete and every insert have succeeded.
					t.Commit();
				}
			}
		}
		public void SaveServerConfiguration(Tenant tenant, DbServerConfiguration configuration, object state)
		{
			SaveServerConfiguration(
				GetConnectionString(tenant),
				configuration);
		}
		/// <summary>
		/// Inserts or updates one receipt keyed by GUID. It first counts rows with that GUID inside
		/// the same transaction, then runs UPDATE when one exists and INSERT otherwise, binding the
		/// same parameter set either way.
		/// </summary>
		internal static void SaveTrzbaRecord(string cnString, DbTrzbaRecord record)
		{
			string sqlCheckExists = @"SELECT COUNT(*) FROM EET2_TRZBA WHERE guid=@guid";

			// Neither this UPDATE nor the INSERT below writes created or certthumbprint, although
			// LoadTrzbaRecords reads both. These columns are not changed through this method.
			string sqlUpdate = @"
                UPDATE EET2_TRZBA SET
                    overeni=@overeni,
                    eic_popl=@eic_popl,
                    eic_poverujiciho=@eic_poverujiciho,
                    povereni_vice_popl=@povereni_vice_popl,
                    id_jednotky=@id_jednotky,
                    id_pokl=@id_pokl,
                    porad_cis=@porad_cis,
                    dat_trzby=@dat_trzby,
                    celk_trzba=@celk_trzba,
                    urceno_cerp_zuct=@urceno_cerp_zuct,
                    cerp_zuct=@cerp_zuct,
                    pok=@pok,
                    dat_prij=@dat_prij,
                    usetestportal=@usetestportal,
                    closed=@closed,
                    suspended=@suspended,
                    authuser=@authuser,
                    clientmachinename=@clientmachinename
                WHERE
                    guid=@guid
                ";
			string sqlInsert = @"
                INSERT INTO EET2_TRZBA(
                    guid,
                    overeni,
                    eic_popl,
                    eic_poverujiciho,
                    povereni_vice_popl,
                    id_jednotky,
                    id_pokl,
                    porad_cis,
                    dat_trzby,
                    celk_trzba,
                    urceno_cerp_zuct,
                    cerp_zuct,
                    pok,
                    dat_prij,
                    usetestportal,
                    closed,
                    suspended,
                    authuser,
                    clientmachinename)
                VALUES(
                    @guid,
                    @overeni,
                    @eic_popl,
                    @eic_poverujiciho,
                    @povereni_vice_popl,
                    @id_jednotky,
                    @id_pokl,
                    @porad_cis,
                    @dat_trzby,
                    @celk_trzba,
                    @urceno_cerp_zuct,
                    @cerp_zuct,
                    @pok,
                    @dat_prij,
                    @usetestportal,
                    @closed,
                    @suspended,
                    @authuser,
                    @clientmachinename);
                ";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction t = conn.BeginTransaction())
				{
					Int32 exists = 0;
					using (FbCommand cmd = new FbCommand(sqlCheckExists, conn, t))
					{
						cmd.Parameters.AddWithValue("@guid", record.GUID);
						// Convert.ToInt32 accepts the 64-bit COUNT(*) result directly; here the
						// only question is whether the count is greater than zero.
						exists = Convert.ToInt32(cmd.ExecuteScalar());
					}
					string sql;
					if (exists > 0)
					{
						sql = sqlUpdate;
					}
					else
					{
						sql = sqlInsert;
					}
					using (FbCommand cmd = new FbCommand(sql, conn, t))
					{
						// Prefixes an SQL comment holding the record's GUID. The statement's
						// effect is unchanged, but its text now identifies which record it belongs
						// to.
						cmd.CommandText = "/* guid = " + record.GUID.ToString() + " */" + sql;
						// @guid is bound for both branches: INSERT stores it, and UPDATE uses it
						// in its WHERE clause.
						cmd.Parameters.AddWithValue("@guid", record.GUID);
						cmd.Parameters.AddWithValue("@overeni", record.overeni);
						cmd.Parameters.AddWithValue("@eic_popl", record.eic_popl);
						cmd.Parameters.AddWithValue("@eic_poverujiciho", record.eic_poverujiciho);
						cmd.Parameters.AddWithValue("@povereni_vice_popl", record.povereni_vice_popl);
						cmd.Parameters.AddWithValue("@id_jednotky", record.id_jednotky);
						cmd.Parameters.AddWithValue("@id_pokl", record.id_pokl);
						cmd.Parameters.AddWithValue("@porad_cis", record.porad_cis);
						cmd.Parameters.AddWithValue("@dat_trzby", record.dat_trzby);
						cmd.Parameters.AddWithValue("@celk_trzba", record.celk_trzba);
						cmd.Parameters.AddWithValue("@urceno_cerp_zuct", record.urceno_cerp_zuct);
						cmd.Parameters.AddWithValue("@cerp_zuct", record.cerp_zuct);
						cmd.Parameters.AddWithValue("@pok", record.pok);
						cmd.Parameters.AddWithValue("@dat_prij", record.dat_prij);
						cmd.Parameters.AddWithValue("@usetestportal", record.UseTestPortal);
						cmd.Parameters.AddWithValue("@closed", record.Closed);
						cmd.Parameters.AddWithValue("@suspended", record.Suspended);
						cmd.Parameters.AddWithValue("@authuser", record.AuthUser);
						cmd.Parameters.AddWithValue("@clientmachinename", record.ClientMachineName);
						cmd.ExecuteNonQuery();
					}
					t.Commit();
				}
			}
		}
		public void SaveTrzbaRecord(Tenant tenant, DbTrzbaRecord record, object state)
		{
			SaveTrzbaRecord(
				GetConnectionString(tenant),
				record);
		}
		/// <summary>
		/// Inserts or updates one warning keyed by its own GUID, using the same count-then-choose
		/// steps as SaveTrzbaRecord.
		/// </summary>
		internal static void SaveVarovaniRecord(string cnString, DbVarovaniRecord record)
		{
			string sqlCheckExists = @"SELECT COUNT(*) FROM EET2_VAROVANIRECORD WHERE guid=@guid";

			// id_zpravy is looked up from the message with this uuid_zpravy. If no message with
			// that uuid exists yet, the subselect yields NULL. If more than one exists, Firebird
			// rejects the statement because a singleton subselect returned several rows. Save the
			// message first.
			string sqlUpdate = @"
                UPDATE EET2_VAROVANIRECORD SET
                  uuid_zpravy=@uuid_zpravy,
                  id_zpravy=(select id from eet2_zpravarecord where uuid_zpravy=@uuid_zpravy),
                  kod_varov=@kod_varov,
                  varovani=@varovani
                WHERE
                    guid=@guid
                ";
			string sqlInsert = @"
                INSERT INTO EET2_VAROVANIRECORD(
                  guid, 
                  uuid_zpravy,
                  id_zpravy,
                  kod_varov,
                  varovani)
                VALUES(
                  @guid,
                  @uuid_zpravy,
                  (select id from eet2_zpravarecord where uuid_zpravy=@uuid_zpravy),
                  @kod_varov,
                  @varovani);
                ";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction t = conn.BeginTransaction())
				{
					Int32 exists = 0;
					using (FbCommand cmd = new FbCommand(sqlCheckExists, conn, t))
					{
						cmd.Parameters.AddWithValue("@guid", record.GUID);
						exists = Convert.ToInt32(cmd.ExecuteScalar());
					}
					string sql;
					if (exists > 0)
					{
						sql = sqlUpdate;
					}
					else
					{
						sql = sqlInsert;
					}
					using (FbCommand cmd = new FbCommand(sql, conn, t))
					{
						cmd.Parameters.AddWithValue("@guid", record.GUID);
						cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
						cmd.Parameters.AddWithValue("@kod_varov", record.kod_varov);
						cmd.Parameters.AddWithValue("@varovani", record.Varovani);
						cmd.ExecuteNonQuery();
					}
					t.Commit();
				}
			}
		}
		public void SaveVarovaniRecord(Tenant tenant, DbVarovaniRecord record, object state)
		{
			SaveVarovaniRecord(
				GetConnectionString(tenant),
				record);
		}
		/// <summary>
		/// Inserts or updates one message keyed by uuid_zpravy rather than by a GUID column. It
		/// uses the same count-then-choose steps as the other save methods.
		/// </summary>
		internal static void SaveZpravaRecord(string cnString, DbZpravaRecord record)
		{
			string sqlCheckExists = @"SELECT COUNT(*) FROM EET2_ZPRAVARECORD WHERE uuid_zpravy=@uuid_zpravy";

			// id_trzba is filled from the receipt whose guid equals GUID_Trzba. If that receipt is
			// not saved yet, the subselect gives NULL, so SaveTrzbaRecord should come before this.
			string sqlUpdate = @"
                UPDATE EET2_ZPRAVARECORD SET
                  guid_trzba=@guid_trzba,
                  id_trzba=(select id from eet2_trzba where guid=@guid_trzba),
                  dat_odesl=@dat_odesl,
                  prvni_zaslani=@prvni_zaslani,
                  certthumbprint=@certthumbprint,
                  request=@request,
                  response=@response,
                  resp_type=@resp_type,
                  resp_uuid_zpravy=@resp_uuid_zpravy,
                  resp_dat_prij=@resp_dat_prij,
                  resp_dat_odmit=@resp_dat_odmit,
                  resp_pok=@resp_pok,
                  resp_kod=@resp_kod,
                  resp_chyba=@resp_chyba,
                  resp_test=@resp_test,
                  resp_exceptionmessage=@resp_exceptionmessage
                WHERE
                    uuid_zpravy=@uuid_zpravy
                ";
			string sqlInsert = @"
                INSERT INTO EET2_ZPRAVARECORD(
                  uuid_zpravy,
                  guid_trzba,
                  id_trzba,
                  dat_odesl,
                  prvni_zaslani,
                  certthumbprint,
                  request,
                  response,
                  resp_type,
                  resp_uuid_zpravy,
                  resp_dat_prij,
                  resp_dat_odmit,
                  resp_pok,
                  resp_kod,
                  resp_chyba,
                  resp_test,
                  resp_exceptionmessage)
                VALUES(
                  @uuid_zpravy,
                  @guid_trzba,
                  (select id from eet2_trzba where guid=@guid_trzba),
                  @dat_odesl,
                  @prvni_zaslani,
                  @certthumbprint,
                  @request,
                  @response,
                  @resp_type,
                  @resp_uuid_zpravy,
                  @resp_dat_prij,
                  @resp_dat_odmit,
                  @resp_pok,
                  @resp_kod,
                  @resp_chyba,
                  @resp_test,
                  @resp_exceptionmessage);
                ";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction t = conn.BeginTransaction())
				{
					Int32 exists = 0;
					using (FbCommand cmd = new FbCommand(sqlCheckExists, conn, t))
					{
						cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
						exists = Convert.ToInt32(cmd.ExecuteScalar());
					}
					string sql;
					if (exists > 0)
					{
						sql = sqlUpdate;
					}
					else
					{
						sql = sqlInsert;
					}
					using (FbCommand cmd = new FbCommand(sql, conn, t))
					{
						cmd.Parameters.AddWithValue("@uuid_zpravy", record.uuid_zpravy);
						cmd.Parameters.AddWithValue("@guid_trzba", record.GUID_Trzba);
						cmd.Parameters.AddWithValue("@dat_odesl", record.dat_odesl);
						cmd.Parameters.AddWithValue("@prvni_zaslani", record.prvni_zaslani);
						cmd.Parameters.AddWithValue("@certthumbprint", record.CertThumbprint);
						cmd.Parameters.AddWithValue("@request", record.Request);
						cmd.Parameters.AddWithValue("@response", record.Response);
						// The response type is stored as its underlying Int32 value, so the
						// numeric values of RESP_type's enum members are what the column holds.
						cmd.Parameters.AddWithValue("@resp_type", (Int32)(record.RESP_type));
						cmd.Parameters.AddWithValue("@resp_uuid_zpravy", record.RESP_uuid_zpravy);
						cmd.Parameters.AddWithValue("@resp_dat_prij", record.RESP_dat_prij);
						cmd.Parameters.AddWithValue("@resp_dat_odmit", record.RESP_dat_odmit);
						cmd.Parameters.AddWithValue("@resp_pok", record.RESP_pok);
						cmd.Parameters.AddWithValue("@resp_kod", record.RESP_kod);
						cmd.Parameters.AddWithValue("@resp_chyba", record.RESP_Chyba);
						cmd.Parameters.AddWithValue("@resp_test", record.RESP_test);
						cmd.Parameters.AddWithValue("@resp_exceptionmessage", record.RESP_ExceptionMessage);
						cmd.ExecuteNonQuery();
					}
					t.Commit();
				}
			}
		}
		public void SaveZpravaRecord(Tenant tenant, DbZpravaRecord record, object state)
		{
			SaveZpravaRecord(
				GetConnectionString(tenant),
				record);
		}

		/// <summary>
		/// Deletes one message by uuid. Only EET2_ZPRAVARECORD is touched by this statement;
		/// warning rows that share the uuid are not removed here.
		/// </summary>
		internal static void DeleteZpravaRecord(string cnString, Guid uuid_zpravy)
		{
			const string sql = @"DELETE FROM EET2_ZPRAVARECORD WHERE uuid_zpravy = @guid";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(sql, conn, tran))
					{
						cmd.Parameters.AddWithValue("guid", uuid_zpravy);
						cmd.ExecuteNonQuery();
					}
					tran.Commit();
				}
			}
		}
		public void DeleteZpravaRecord(Tenant tenant, Guid uuid_zpravy, object state)
		{
			DeleteZpravaRecord(
				GetConnectionString(tenant),
				uuid_zpravy);
		}

		/// <summary>
		/// Returns every row of EET2_CERTIFICATE, with no filter or ordering, each filled by
		/// DbCertificateRecord.Fill.
		/// </summary>
		internal static DbCertificateRecord[] LoadCertificates(string cnString)
		{
			const string selec = @"
                SELECT
                  thumbprint,
                  issuer,
                  serial,
                  subject,
                  notafter,
                  friendlyname,
                  created,
                  authuser
                FROM EET2_CERTIFICATE";
			List<DbCertificateRecord> list = new List<DbCertificateRecord>();
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction tran = conn.BeginTransaction())
				{
					using (FbCommand cmd = new FbCommand(selec, conn, tran))
					{
						using (FbDataReader reader = cmd.ExecuteReader())
						{
							while (reader.Read())
							{
								DbCertificateRecord rec = new DbCertificateRecord();
								rec.Fill(reader);
								list.Add(rec);
							}
						}
					}
					tran.Commit();
				}
			}
			return list.ToArray();
		}
		public DbCertificateRecord[] LoadCertificates(Tenant tenant, object state)
		{
			return LoadCertificates(
				GetConnectionString(tenant));
		}
		/// <summary>
		/// Upserts a certificate by thumbprint without a separate existence check. An UPDATE runs
		/// first, then an INSERT that only adds a row when no row with that thumbprint exists, both
		/// in one transaction.
		/// </summary>
		internal static void SaveCertificate(string cnString, DbCertificateRecord record)
		{
			string sqlUpdate = @"
                UPDATE EET2_CERTIFICATE SET
                    issuer = @issuer,
                    serial = @serial,
                    subject = @subject,
                    notafter = @notafter,
                    friendlyname = @friendlyname,
                    created = @created,
                    authuser = @authuser
                WHERE thumbprint = @thumbprint";

			// RDB$DATABASE is Firebird's one-row system table. The SELECT therefore produces one
			// row to insert when NOT EXISTS holds and none otherwise. A null thumbprint never
			// matches "thumbprint = @thumbprint", so each such call inserts another row.
			string sqlInsert = @"
                INSERT INTO EET2_CERTIFICATE
                    (
                        thumbprint,
                        issuer,
                        serial,
                        subject,
                        notafter,
                        friendlyname,
                        created,
                        authuser
                    )
                SELECT
                    @thumbprint,
                    @issuer,
                    @serial,
                    @subject,
                    @notafter,
                    @friendlyname,
                    @created,
                    @authuser
                FROM RDB$DATABASE
                WHERE NOT EXISTS (SELECT * FROM EET2_CERTIFICATE WHERE thumbprint = @thumbprint); ";
			using (FbConnection conn = new FbConnection(cnString))
			{
				conn.Open();
				using (FbTransaction t = conn.BeginTransaction())
				{
					// For an existing thumbprint this rewrites the row and the following INSERT
					// adds nothing. For a new one it matches zero rows and the INSERT supplies the
					// row.
					using (FbCommand cmd = new FbCommand(sqlUpdate, conn, t))
					{
						cmd.Parameters.AddWithValue("@thumbprint", record.Thumbprint);
						cmd.Parameters.AddWithValue("@issuer", record.Issuer);
						cmd.Parameters.AddWithValue("@serial", record.Serial);
						cmd.Parameters.AddWithValue("@subject", record.Subject);
						cmd.Parameters.AddWithValue("@notafter", record.NotAfter);
						cmd.Parameters.AddWithValue("@friendlyname", record.FriendlyName);
						cmd.Parameters.AddWithValue("@created", record.Created);
						cmd.Parameters.AddWithValue("@authuser", record.AuthUser);
						cmd.ExecuteNonQuery();
					}
					using (FbCommand cmd = new FbCommand(sqlInsert, conn, t))
					{
						cmd.Parameters.AddWithValue("@thumbprint", record.Thumbprint);
						cmd.Parameters.AddWithValue("@issuer", record.Issuer);
						cmd.Parameters.AddWithValue("@serial", record.Serial);
						cmd.Parameters.AddWithValue("@subject", record.Subject);
						cmd.Parameters.AddWithValue("@notafter", record.NotAfter);
						cmd.Parameters.AddWithValue("@friendlyname", record.FriendlyName);
						cmd.Parameters.AddWithValue("@created", record.Created);
						cmd.Parameters.AddWithValue("@authuser", record.AuthUser);
						cmd.ExecuteNonQuery();
					}
					// Commits only after both statements have run, so the update and any insert
					// become visible together.
					t.Commit();
				}
			}
		}
		public void SaveCertificate(Tenant tenant, DbCertificateRecord record, object state)
		{
			SaveCertificate(
				GetConnectionString(tenant),
				record);
		}
	}
}
