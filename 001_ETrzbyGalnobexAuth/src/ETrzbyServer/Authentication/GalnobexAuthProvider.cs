/*
 * Authenticates, assigns roles to and authorizes users of a Firebird-backed tenant whose AisUrl
 * gives the server, port and database file. ValidateUser first stores the role array in
 * tenant.Tag. It then checks for an active user row through a service-account connection string,
 * which is cached per AisType and AisUrl, and finally tries to open a connection with the user's
 * own credentials. GetUserRoles later reads those roles back from Tag, so it depends on
 * ValidateUser having run on the same tenant object. AuthorizeUser maps the requested target to a
 * required role. Each public method writes entry and exit trace lines when the switch is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Security.Principal;
using FirebirdSql.Data.FirebirdClient;
using ETrzbyServer;

using System.Diagnostics;

namespace ETrzbyServer.Authentication
{
	public class GalnobexAuthProvider : IETrzbyAuthProvider
	{
		/// <summary>
		/// The switch name is the lowercased class name. Its default value "1" turns tracing on
		/// unless configuration overrides it.
		/// </summary>
		private static BooleanSwitch ssIntf = new BooleanSwitch(typeof(GalnobexAuthProvider).Name.ToLowerInvariant(), string.Format("Protokoluje rozhrani {0}", typeof(GalnobexAuthProvider).ToString()), "1");

		private string PrintTenant(Tenant tenant)
		{
			return (tenant != null) ? string.Format("{0},{1},{2}", tenant.AisType, tenant.AisUrl, tenant.Tag) : null;
		}

		public bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+AuthorizeUser|{1}|{2}|{3}|{4}|{5}|{6}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, (userPrincipal != null && userPrincipal.Identity != null) ? userPrincipal.Identity.Name : ""
				, userPrincipal
				, target
				, state
				));

			if (tenant == null)
				throw new ArgumentNullException("tenant");
			if (string.IsNullOrWhiteSpace(tenant.AisUrl))
				throw new ArgumentException("Tenant does not contain AisUrl.", "tenant");
			if (userPrincipal == null)
				throw new ArgumentNullException("userPrincipal");

			bool result = true;  // OK

			// Commands and ManageServer need the Admin role, and every other target needs User, so
			// the initial true is always overwritten.
			if (target == SecurityTarget.Commands || target == SecurityTarget.ManageServer)
			{
				result = userPrincipal.IsInRole("Admin");
			}
			else
			{
				result = userPrincipal.IsInRole("User");
			}

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-AuthorizeUser|{1}|{2}|{3}|{4}|{5}|{6}|{7}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, (userPrincipal != null && userPrincipal.Identity != null) ? userPrincipal.Identity.Name : ""
				, userPrincipal
				, target
				, state
				, result
				));

			return result;


		}

		public string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state)
		{
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+GetUserRoles|{1}|{2}|{3}|{4}|{5}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, (userIdentity != null) ? userIdentity.Name : ""
				, userIdentity
				, state
				));

			if (tenant == null)
				throw new ArgumentNullException("tenant");
			if (userIdentity == null)
				throw new ArgumentNullException("userIdentity");
			
			string[] roles;
			// An identity that is not authenticated gets an empty array rather than the tenant's
			// roles.
			if (!userIdentity.IsAuthenticated)
				roles = new string[] { };
			else
				roles = (string[])tenant.Tag;

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|-GetUserRoles|{1}|{2}|{3}|{4}|{5}|{6}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, (userIdentity != null) ? userIdentity.Name : ""
				, userIdentity
				, state
				, string.Join(",",roles)
				));


			return roles;
		}


		#region Private data and decoding
		private class SessionData
		{
			public string Sessid;
			public string Data;
		}
		private class AuthData
		{
			public string UserName;
			public string Password;
			public string[] Roles;
		}

		//------------------------------------------------------------
		private static string decodeString(string str, out string sRet)
		{
			sRet = "<ETRZBY_DB_PASSWORD>";

			return sRet;
		}

		#endregion

		#region Connection string getters, private

		/// <summary>
		/// Extrakce ipAdress, db, port
		/// </summary>
		/// <param name="dbName">"firebird://Machine/3050:C:\db\galnobex_28.fdb/?ServerType=0"</param>
		/// <param name="database">"C:\db\galnobex_28.fdb"</param>
		/// <param name="datasource">"Machine"</param>
		/// <param name="port">3050</param>
		public static void parse_dbName(string dbName, out string database, out string datasource, out int port)
		{
			if (string.IsNullOrWhiteSpace(dbName))
				throw new ArgumentNullException("dbName");

			database = "";
			datasource = "";
			port = 0;

			const string pattern = @"^firebird://(?<datasource>[^/]+)/(?<port>[^:]+):(?<database>[^?]+?)/?(\?.*)?$";
			Match m = Regex.Match(dbName, pattern, RegexOptions.IgnoreCase);
			if (!m.Success)
				throw new ArgumentException(@"AisUrl '{0}' has invalid format. Required format is firebird://{machine}/{port}:{database}"
					.Replace("{0}", dbName));

			// odkodovat (procenty a pod.)
			datasource = HttpUtility.UrlDecode(m.Result(@"${datasource}"));
			database = HttpUtility.UrlDecode(m.Result(@"${database}"));
			port = int.Parse(HttpUtility.UrlDecode(m.Result(@"${port}")));
		}
		//------------------------------------------------------------
		private static string getETRZBYPwd()
		{
			string pwd;

			// The password comes from whatever decodeString puts in its out parameter.
			decodeString("<ENCODED_ETRZBY_DB_PASSWORD>", out pwd);

			return pwd;
		}

		/// <summary>
		/// The placeholders are: 0 user name, 1 password, 2 database path, 3 host, 4 port. Pooling
		/// is disabled, so each connection is opened fresh.
		/// </summary>
		private const string _ConnectionStringMask_Port_User_Pass
			= "Username={0};Password={1};Database={2};Datasource={3};Port={4};Dialect=3;Charset=WIN1250;Pooling=false;MinPoolSize=0;MaxPoolSize=10;ServerType=0";

		private static string CreateConnectionString(string AisUrl, string username="", string password="")
		{
			// tzn. firebird://MACHINE/3050:C:/db/galnobex.fdb/?ServerType=0
			string database;
			string machine;
			int port;
			parse_dbName(AisUrl, out database, out machine, out port);


			// An empty user name falls back to the ETRZBY service account, and an empty password
			// falls back to its stored password. Each value is substituted independently.
			return string.Format(_ConnectionStringMask_Port_User_Pass
				, ((username == "") ? "ETRZBY" : username)
				, ((password == "") ? getETRZBYPwd() : password)
				, database
				, machine
				, port
				);
		}


		// Cache vypocteneho connection stringu - zavedena kvuli performace
		private class TenantEqualityComparer : IEqualityComparer<Tenant>
		{
			public bool Equals(Tenant x, Tenant y)
			{
				return
					StringComparer.OrdinalIgnoreCase.Equals(x.AisType, y.AisType)
				 && StringComparer.OrdinalIgnoreCase.Equals(x.AisUrl, y.AisUrl)
					;
			}
			public int GetHashCode(Tenant obj)
			{
				// The hash combines the same two fields with the same case-insensitive comparer,
				// which keeps it consistent with Equals.
				return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.AisType)
					 ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.AisUrl)
						;
			}
		}
		private static readonly Dictionary<Tenant, string> _connStrCache = new Dictionary<Tenant, string>(new TenantEqualityComparer());

		internal static string GetConnectionString(Tenant tenant)
		{
			string result = null;
			// Dictionary is not thread-safe, so both the lookup and the store take the lock. The
			// connection string is built between them without holding the lock.
			lock (_connStrCache)
			{
				if (_connStrCache.TryGetValue(tenant, out result))
					return result;
			}

            // Two threads that miss at the same time may both build the string. They produce the
            // same value, and the later store simply overwrites the earlier one.
            result = CreateConnectionString(tenant.AisUrl, "", "");

			lock (_connStrCache)
			{
				_connStrCache[tenant] = result;
			}

			return result;
		}

		#endregion

        #region User validation, private

        private bool validateUser(string cnString, string cnStringUser, string username)
        {
            // This counts active users (AKTIVNI = 'T') whose ZKRATKA equals the login name. The
            // query runs on the service-account connection.
            const string sSQL = @"SELECT COUNT(IDUZI) FROM UZIVATEL WHERE (AKTIVNI = 'T') AND (ZKRATKA = @ZKRATKA)";

            int res = 0;

            using (FbConnection cn = new FbConnection(cnString))
            {
                cn.Open();
                using (FbTransaction tr = cn.BeginTransaction())
                {
                    using (FbCommand cmd = new FbCommand(sSQL, cn, tr))
                    {
                        // The parameter is declared as CHAR(3), matching a three-character user
                        // code column.
                        cmd.Parameters.Add("@ZKRATKA", FbDbType.Char, 3);
                        cmd.Parameters[0].Value = username;

                        object o = cmd.ExecuteScalar();
                        // The count is used only when it comes back as a 64-bit integer. Any other
                        // type leaves res at 0, and the user is rejected.
                        if (o is long)
                        {
                            res = Convert.ToInt32(o);
                        }
                    }
                    tr.Commit();
                }
            }

            if (res > 0)
            {
                try
                {
                    // Opening a connection with the user's own name and password is the actual
                    // credential check. The connection is disposed when the method returns.
                    using (FbConnection cn = new FbConnection(cnStringUser))
                    {
                        cn.Open();
                        return true;
                    }
                }
                catch (FbException)
                {
                    return false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                return false;
            }
        }

        #endregion

        public bool ValidateUser(Tenant tenant, string userName, string password, object state)
		{
			bool res = false;
			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ValidateUser|{1}|{2}|{3}|{4}|{5}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, userName
				, (password != null) ? password.Length : -1
				, state
				));
			if (tenant == null)
				throw new ArgumentNullException("tenant");
			// A blank or whitespace user name is reported as ArgumentNullException, the same as
			// null.
			if (string.IsNullOrWhiteSpace(userName))
				throw new ArgumentNullException("userName");
			if (password == null)
				throw new ArgumentNullException("password");

			// Roles are assigned before the credential check and stay set even when validation
			// fails.
			tenant.Tag = new string[] { "Admin", "User" };

			// The cached service-account string performs the user lookup, while a freshly built
			// string carries the caller's credentials for the login attempt.
			res = validateUser(GetConnectionString(tenant), CreateConnectionString(tenant.AisUrl, userName, password), userName);

			Trace.WriteLineIf(ssIntf.Enabled, string.Format("[{0}]|+ValidateUser|{1}|{2}|{3}|{4}|{5}|{6}"
				, ssIntf.DisplayName
				, DateTime.Now.ToString("o")
				, PrintTenant(tenant)
				, userName
				, (password != null) ? password.Length : -1
				, state
				, res
				));
				return res;
		}



    }
}
