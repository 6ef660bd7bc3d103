/*
 * Checks tenant users against the SQL Server named by the tenant's AisUrl. ValidateUser tries to
 * log in with the supplied credentials. GetUserRoles and AuthorizeUser instead connect with
 * Windows integrated security, switch to the tenant database and run a stored procedure that takes
 * a JSON argument built with EscapeJsonString. Each public method parses AisUrl through
 * GetConnectionString and GetDataSource into a server, an instance and a database name. Procedure
 * output is read as text from the first column of each row, concatenated, and searched with
 * regular expressions rather than parsed as JSON.
 */
using System;
using System.Text.RegularExpressions;
using System.Text;
using System.Data.SqlClient;
using System.Web;
using System.Security.Principal;
using VALVIVEX.Tools;
using System.ServiceModel.Security;
using System.Globalization;

namespace ETrzbyServer.Authentication
{
	internal class MSSQLAuthProvider : IETrzbyAuthProvider
	{
		#region IETrzbyAuthProvider Members

		public bool ValidateUser(Tenant tenant, string userName, string password, object state)
		{
			if (tenant == null) throw new ArgumentNullException("tenant");
			if (String.IsNullOrWhiteSpace(tenant.AisUrl)) throw new ArgumentException("Tenant does not contain AisUrl.", "tenant");
			if (String.IsNullOrWhiteSpace(userName)) throw new ArgumentNullException("userName");

			string unusedDbName;
			// Only the server and instance go into the connection; testing a login needs no
			// database, so the parsed name is discarded.
			SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out unusedDbName);
			connectionStringBuilder.UserID = userName;
			connectionStringBuilder.Password = password;

			// A successful Open is the whole check and no query runs. SQL Server's login-failed
			// error 18456 is reported as false, and any other error, including one from the retry,
			// propagates.
			using (SqlConnection sqlConnection = new SqlConnection(connectionStringBuilder.ToString()))
			{
				try
				{
					try
					{
						sqlConnection.Open();
					}
					catch (SqlException sx)
					{
						// Error 233 gets exactly one more Open attempt, and the outer handler
						// still applies to that attempt.
						if (sx.Number == 233)
						{
							sqlConnection.Open();
						}
						else throw;
					}
				}
				catch (SqlException sx1)
				{
					if (sx1.Number == 18456)
					{
						return false;
					}
					else throw;
				}
			}
			return true;
		}

		public string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state)
		{
			if (tenant == null) throw new ArgumentNullException("tenant");
			if (String.IsNullOrWhiteSpace(tenant.AisUrl)) throw new ArgumentException("Tenant does not contain AisUrl.", "tenant");
			if (userIdentity == null) throw new ArgumentNullException("userIdentity");

			string dbName;
			SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out dbName);
			// The procedure runs under the Windows identity of the running process, not under the
			// user's credentials.
			connectionStringBuilder.IntegratedSecurity = true;

			//// protect against code injection attack when dbName is probably injected to construct inner SQL query
			if (dbName.LastIndexOfAny(new[]{'[', ']', '"', '\''}) >= 0)
			{
				throw new InvalidOperationException(String.Format("Invalid name of database '{0}' parsed from AisUrl '{1}'", dbName, tenant.AisUrl));
			}

			//// json string
			string json = @"{ ""module"" : ""eTrzby"", ""userName"" : ""{userName}"",}";
			// The name is escaped before substitution, so a quote in it cannot end the JSON string
			// early; a"b becomes a\"b.
			json = json.Replace("{userName}", EscapeJsonString(userIdentity.Name));

			//// sql command - grab G2_GetUserRoles result for tenant database
			string sqlCommand = "USE [" + dbName + @"]
EXEC G2_GetUserRoles @inputJson
USE [master]
";
			// Rows are appended in read order, so a JSON text split across several rows is joined
			// back together.
			StringBuilder sbResult = new StringBuilder();

			using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ToString()))
			{
				conn.Open();
				SqlCommand cmd = new SqlCommand { Connection = conn };
				cmd.Parameters.AddWithValue("@inputJson", json);
				cmd.CommandText = sqlCommand;
				
				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						sbResult.Append(reader[0].ToString());
					}
				}
			}

			string[] userRoles = null;
			// Takes the first userRoles string value, matched case-insensitively, and splits it on
			// commas and spaces; for example, "userRoles" : "Admin, Reader" gives Admin and
			// Reader.
			Match m = Regex.Match(sbResult.ToString(), @"""userRoles""\s*:\s*""(?<userRoles>[^""]*)""", RegexOptions.IgnoreCase);
			if (m.Success)
			{
				userRoles = m.Result("${userRoles}").Split(new [] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			}

			return userRoles ?? new string[0]; // no roles in result
		}

		/// <summary>
		/// Returns true when the procedure grants access, throws UserSecurityException when it
		/// reports a non-blank errorMessage, and otherwise returns false.
		/// </summary>
		public bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state)
		{
			if (tenant == null) throw new ArgumentNullException("tenant");
			if (String.IsNullOrWhiteSpace(tenant.AisUrl)) throw new ArgumentException("Tenant does not contain AisUrl.", "tenant");
			if (userPrincipal == null) throw new ArgumentNullException("userPrincipal");

			string dbName;
			SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out dbName);
			connectionStringBuilder.IntegratedSecurity = true;

			//// protect against code injection attack when dbName is probably injected to construct inner SQL query
			if (dbName.LastIndexOfAny(new[] { '[', ']', '"', '\'' }) >= 0)
			{
				throw new InvalidOperationException(String.Format("Invalid name of database '{0}' parsed from AisUrl '{1}'", dbName, tenant.AisUrl));
			}

			//// json string
			StringBuilder json = new StringBuilder();
			json.AppendLine("{");
			json.AppendLine(@"  ""module"" : ""eTrzby"",");
			json.AppendFormat(@"  ""userName"" : ""{0}"",", EscapeJsonString(userPrincipal.Identity.Name));
			json.AppendLine();
			json.AppendFormat(@"  ""securityTarget"" : ""{0}""", EscapeJsonString(target.ToString()));
			// securityTargetParams is added only for a non-empty value, after the comma that ends
			// the securityTarget line, so both shapes stay valid JSON.
			if (!String.IsNullOrEmpty(targetParams))
			{
				json.AppendLine(",");
				json.AppendFormat(@"  ""securityTargetParams"" : ""{0}""", EscapeJsonString(targetParams));
			}
			json.AppendLine();
			json.Append("}");

			//// sql command - grab G2_AuthorizeUser result for tenant database
			string sqlCommand = "USE [" + dbName + @"]
EXEC G2_AuthorizeUser @inputJson
USE [master]
";
			StringBuilder sbResult = new StringBuilder();

			using (SqlConnection conn = new SqlConnection(connectionStringBuilder.ToString()))
			{
				conn.Open();
				SqlCommand cmd = new SqlCommand { Connection = conn };
				cmd.Parameters.AddWithValue("@inputJson", json.ToString());
				cmd.CommandText = sqlCommand;

				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						sbResult.Append(reader[0].ToString());
					}
				}
			}

			// grant counts as given for the JSON literal true or the string "true", in any letter
			// case and with any spacing around the colon.
			if (Regex.IsMatch(sbResult.ToString(), @"""grant""\s*:\s*(""true""|true)", RegexOptions.IgnoreCase))
			{
				return true;
			}

			// Unlike the grant test, this pattern needs exactly one space on each side of the
			// colon and an exact case match.
			Match m = Regex.Match(sbResult.ToString(), @"""errorMessage"" : ""(?<errorMessage>[^""]*)""");
			if (m.Success)
			{
				string errorMessage = m.Result("${errorMessage}");
				if (!String.IsNullOrWhiteSpace(errorMessage))
				{
					string helpParam = null;
					m = Regex.Match(sbResult.ToString(), @"""helpParam"" : ""(?<helpParam>[^""]*)""");
					if (m.Success)
					{
						helpParam = m.Result("${helpParam}");
						// A blank helpParam is passed on as null.
						if (String.IsNullOrWhiteSpace(helpParam)) helpParam = null;
					}
					throw new UserSecurityException(errorMessage, helpParam);
				}
			}
			return false;
		}

		#endregion

		#region Utils

		/// <summary>
		/// Pooling is on and InitialCatalog is empty, so a connection opens in the login's default
		/// database. The tenant database is reached only through the USE statement in each command.
		/// </summary>
		private static SqlConnectionStringBuilder GetConnectionString(string aisUrl, out string dbName)
		{
			string dataSource, dbTemp;
			GetDataSource(aisUrl, out dataSource, out dbTemp);

			SqlConnectionStringBuilder connsBuilder = new SqlConnectionStringBuilder();
			connsBuilder.Pooling = true;
			connsBuilder.DataSource = dataSource;
			connsBuilder.InitialCatalog = String.Empty;
			// dbmslpcn selects the shared memory network library.
			connsBuilder.NetworkLibrary = "dbmslpcn";
			connsBuilder.ApplicationName = Properties.Resources.ETrzbyServer_MSSQLAuthProvider;
			dbName = dbTemp;
			return connsBuilder;
		}

		private static void GetDataSource(string aisUrl, out string dataSource, out string initialCatalog)
		{
			if (String.IsNullOrWhiteSpace(aisUrl)) throw new ArgumentNullException("aisUrl");

			// The database segment stops at the first slash or question mark, so query parameters
			// are ignored. Each segment is URL-decoded only after matching.
			const string MSSQLFileUrlRegexPattern = @"^mssql://(?<srv>[^/]+)/(?<inst>[^/]+)/(?<db>[^/?]+)";

			Match m = Regex.Match(aisUrl, MSSQLFileUrlRegexPattern, RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				throw new ArgumentException(@"AisUrl '{0}' has invalid format. Required format is mssql://{machine}/{instance}/{database}[?optional params]".Replace("{0}", aisUrl));
			}

			// Extract config params
			string dbServer = HttpUtility.UrlDecode(m.Result("${srv}"));
			string dbInstance = HttpUtility.UrlDecode(m.Result("${inst}"));
			string dbName = HttpUtility.UrlDecode(m.Result("${db}"));

			// Use dbServer and dbInstance to create DataSource (do not forget "\" prefix when needed)
			string ds;
			if ("localhost".Equals(dbServer, StringComparison.OrdinalIgnoreCase)
				|| "127.0.0.1".Equals(dbServer, StringComparison.OrdinalIgnoreCase))
			{
				ds = "(local)";
			}
			else
			{
				ds = dbServer;
			}

			if (!"mssqlserver".Equals(dbInstance, StringComparison.OrdinalIgnoreCase))
			{
				ds += @"\" + dbInstance;
			}

			dataSource = ds;
			initialCatalog = dbName;
		}

		/// <summary>
		/// Escapes quotes, backslashes and the control characters U+0000 to U+001F for use inside a
		/// JSON string. Null or empty input is returned unchanged.
		/// </summary>
		private static string EscapeJsonString(string s)
		{
			if (String.IsNullOrEmpty(s)) return s;

			s = Regex.Replace(s, @"[\x00-\x1F]|""|\\", M =>
			{
				string character = M.Value;
				switch (character)
				{
					case "\"":
					case "\\":
						return @"\" + character;
					case "\b":
						return "\\b";
					case "\f":
						return "\\f";
					case "\n":
						return "\\n";
					case "\r":
						return "\\r";
					case "\t":
						return "\\t";
					default:
						int charCode = character[0];
						return String.Format(CultureInfo.InvariantCulture, @"\u{0:X4}", charCode);
				}
			});

			return s;
		}

		#endregion
	}
}
