/*
 * Authenticates, lists roles for and authorizes users of a tenant against a SQL Server database
 * whose location comes from the tenant's AisUrl. Each public method parses the AisUrl through
 * GetConnectionString and GetDataSource into a data source and a database name. ValidateUser then
 * tries a login with the supplied SQL credentials. GetUserRoles and AuthorizeUser instead connect
 * with integrated security, switch into the tenant database and pass a JSON string to a stored
 * procedure. Their result is read back as text from the first column and picked apart with regular
 * expressions; nothing is kept between calls.
 */
using ETrzbyServer;
using ETrzbyServer.Authentication;
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace ETrzbyDentistPersistor
{
    /// <summary>
    /// Has no fields, so one instance can serve every tenant; the state argument of each method is
    /// accepted but never read.
    /// </summary>
    internal class AuthProvider : IETrzbyAuthProvider
    {
        /// <summary>
        /// Returns true when a SQL login with userName and password opens a connection to the
        /// tenant's server, and false when SQL Server reports error 18456 from either attempt; any
        /// other SqlException propagates to the caller.
        /// </summary>
        public bool ValidateUser(Tenant tenant, string userName, string password, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException(nameof(tenant));
            if (string.IsNullOrWhiteSpace(tenant.AisUrl))
                throw new ArgumentException("Tenant does not contain AisUrl.", nameof(tenant));

            if (string.IsNullOrWhiteSpace(userName))
                throw new ArgumentNullException(nameof(userName));

            string databaseName;
            // The database name is not used here; the login is checked at server level because
            // InitialCatalog stays empty.
            SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out databaseName);
            // A null or empty password is passed through as is; only userName is required.
            connectionStringBuilder.UserID = userName;
            connectionStringBuilder.Password = password;

            // Authenticate by try to open connection
            try
            {
                // The connection is disposed right after opening; a successful Open is the whole
                // test, and no query is run.
                using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ToString()))
                {
                    try
                    {
                        // A second failure inside the catch is not retried; it reaches the outer
                        // filter like any other exception.
                        connection.Open();
                    }
                    catch (SqlException sqlException2) when (sqlException2.Number == 233)
                    {
                        // Error 233 may occur on the 1st connection attempt
                        connection.Open(); // 2nd attempt
                    }
                }
            }
            catch (SqlException sqlException1) when (sqlException1.Number == 18456)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the tenant database's G2_GetUserRoles procedure for the user's roles and never
        /// returns null: output containing "userRoles" : "admin, cashier" yields {"admin",
        /// "cashier"}, and output without that key yields an empty array.
        /// </summary>
        public string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException(nameof(tenant));
            if (string.IsNullOrWhiteSpace(tenant.AisUrl))
                throw new ArgumentException("Tenant does not contain AisUrl.", nameof(tenant));

            if (userIdentity == null)
                throw new ArgumentNullException(nameof(userIdentity));

            string databaseName;
            SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out databaseName);
            // Roles are read under the identity of the running process, not with the user's own
            // login; the user is named only inside the JSON.
            connectionStringBuilder.IntegratedSecurity = true;

            // databaseName is spliced into the USE [...] text of the script below, so names
            // holding brackets or quotes are refused before any SQL runs.
            if (databaseName.LastIndexOfAny(new[] { '[', ']', '"', '\'' }) >= 0)
            {
                throw new InvalidOperationException(
                    string.Format("Invalid name of database '{0}' parsed from AisUrl '{1}'", databaseName, tenant.AisUrl));
            }

            // Build JSON
            string inputJson =
@"{ ""module"" : ""eTrzby"", ""userName"" : ""{userName}"",}";
            // Escaping keeps quotes and control characters in the name from breaking the JSON
            // string; a null name replaces the placeholder with nothing.
            inputJson = inputJson.Replace("{userName}", EscapeJsonString(userIdentity.Name));

            // Build Script
            string script =
@"USE [" + databaseName + @"]
EXEC G2_GetUserRoles @inputJson
USE [master]
";
            // Call Script
            StringBuilder outputBuilder = new StringBuilder();
            // InitialCatalog is empty, so the batch itself selects the tenant database with USE,
            // calls the procedure with the JSON as a parameter and switches back to master before
            // the connection is closed.
            using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ToString()))
            {
                connection.Open();
                SqlCommand command = new SqlCommand() { Connection = connection };
                command.Parameters.AddWithValue("@inputJson", inputJson);
                command.CommandText = script;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Text from all rows of the first result set is concatenated in order, so a
                    // JSON result split across several rows is rebuilt as one string.
                    while (reader.Read())
                    {
                        outputBuilder.Append(reader[0].ToString());
                    }
                }
            }

            // Parse Output
            string[] userRoles = null;
            // The key match ignores case and any whitespace around the colon; the captured value
            // is the text up to the next double quote.
            var m = Regex.Match(outputBuilder.ToString(), @"""userRoles""\s*:\s*""(?<userRoles>[^""]*)""", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                // Commas and spaces both separate roles and empty pieces are dropped, so "a,,b c"
                // gives the three roles a, b and c.
                userRoles = m.Result("${userRoles}").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }

            return userRoles ?? Array.Empty<string>();
        }

        /// <summary>
        /// Asks G2_AuthorizeUser whether the user may reach target, with optional targetParams.
        /// Returns true on a grant, throws UserSecurityException when the procedure reports a
        /// nonblank error message, and otherwise returns false.
        /// </summary>
        public bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state)
        {
            if (tenant == null)
                throw new ArgumentNullException(nameof(tenant));
            if (string.IsNullOrWhiteSpace(tenant.AisUrl))
                throw new ArgumentException("Tenant does not contain AisUrl.", nameof(tenant));

            if (userPrincipal == null)
                throw new ArgumentNullException(nameof(userPrincipal));

            string databaseName;
            SqlConnectionStringBuilder connectionStringBuilder = GetConnectionString(tenant.AisUrl, out databaseName);
            connectionStringBuilder.IntegratedSecurity = true;

            if (databaseName.LastIndexOfAny(new[] { '[', ']', '"', '\'' }) >= 0)
            {
                throw new InvalidOperationException(
                    string.Format("Invalid name of database '{0}' parsed from AisUrl '{1}'", databaseName, tenant.AisUrl));
            }

            // Build JSON
            StringBuilder jsonBuilder = new StringBuilder();
            // For user ann, target X and params p the hand-built object reads { "module" :
            // "eTrzby", "userName" : "ann", "securityTarget" : "X", "securityTargetParams" : "p"
            // }, spread over several lines.
            jsonBuilder.AppendLine("{");
            jsonBuilder.AppendLine(@"  ""module"" : ""eTrzby"",");
            jsonBuilder.AppendFormat(@"  ""userName"" : ""{0}"",", EscapeJsonString(userPrincipal.Identity.Name));
            jsonBuilder.AppendLine();
            // The target is sent as the text of its ToString result.
            jsonBuilder.AppendFormat(@"  ""securityTarget"" : ""{0}""", EscapeJsonString(target.ToString()));
            // The params member and its leading comma are written only for non-empty targetParams,
            // so the object never ends with a dangling comma.
            if (!string.IsNullOrEmpty(targetParams))
            {
                jsonBuilder.AppendLine(",");
                jsonBuilder.AppendFormat(@"  ""securityTargetParams"" : ""{0}""", EscapeJsonString(targetParams));
            }
            jsonBuilder.AppendLine();
            jsonBuilder.Append("}");

            // Build Script
            string script =
@"USE [" + databaseName + @"]
EXEC G2_AuthorizeUser @inputJson
USE [master]
";
            // Call Script
            StringBuilder outputBuilder = new StringBuilder();
            using (SqlConnection connection = new SqlConnection(connectionStringBuilder.ToString()))
            {
                connection.Open();
                SqlCommand command = new SqlCommand() { Connection = connection };
                command.Parameters.AddWithValue("@inputJson", jsonBuilder.ToString());
                command.CommandText = script;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        outputBuilder.Append(reader[0].ToString());
                    }
                }
            }

            // Parse Output
            if (Regex.IsMatch(outputBuilder.ToString(), @"""grant""\s*:\s*(""true""|true)", RegexOptions.IgnoreCase))
            {
                // A grant is "grant" : true or "grant" : "true" in any letter case, with any
                // whitespace around the colon; it wins even when an error message is present too.
                return true;
            }

            // Unlike the grant check, this pattern is case-sensitive and needs exactly one space
            // on each side of the colon.
            Match m = Regex.Match(outputBuilder.ToString(), @"""errorMessage"" : ""(?<errorMessage>[^""]*)""");
            if (m.Success)
            {
                string errorMessage = m.Result("${errorMessage}");
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    // helpParam is optional; an absent or blank value is passed to the exception
                    // as null.
                    string helpParam = null;
                    m = Regex.Match(outputBuilder.ToString(), @"""helpParam"" : ""(?<helpParam>[^""]*)""");
                    if (m.Success)
                    {
                        helpParam = m.Result("${helpParam}");
                        if (string.IsNullOrWhiteSpace(helpParam))
                            helpParam = null;
                    }

                    throw new UserSecurityException(errorMessage, helpParam);
                }
            }

            // Output with neither a grant nor a nonblank error message is a plain denial.
            return false;
        }

        /// <summary>
        /// Turns an AisUrl into a builder carrying only server-level settings; the caller adds SQL
        /// credentials or integrated security, and the parsed database name comes back through
        /// dbName.
        /// </summary>
        private static SqlConnectionStringBuilder GetConnectionString(string aisUrl, out string dbName)
        {
            string dataSource, databaseName;
            GetDataSource(aisUrl, out dataSource, out databaseName);

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.Pooling = true;
            builder.DataSource = dataSource;
            builder.InitialCatalog = string.Empty; // for security reasons
            builder.NetworkLibrary = "dbmslpcn"; // DBMSLPCN - Shared Memory (Local Procedure Call)
            builder.ApplicationName = "ETrzbyDentistPersistor";
            dbName = databaseName;
            return builder;
        }
        private static void GetDataSource(string aisUrl, out string dataSource, out string initialCatalog)
        {
            if (string.IsNullOrWhiteSpace(aisUrl))
                throw new ArgumentNullException(nameof(aisUrl));

            // The pattern is anchored only at the start; the database part stops at the first
            // slash or question mark, and anything after it is ignored.
            string regex = @"^mssql://(?<srv>[^/]+)/(?<inst>[^/]+)/(?<db>[^/?]+)";
            Match m = Regex.Match(aisUrl, regex, RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ArgumentException("AisUrl '{0}' has invalid format. Required format is mssql://{machine}/{instance}/{database}[?optional params]".Replace("{0}", aisUrl));
            string server = HttpUtility.UrlDecode(m.Result("${srv}"));
            string instance = HttpUtility.UrlDecode(m.Result("${inst}"));
            string database = HttpUtility.UrlDecode(m.Result("${db}"));

            // ADO.NET & ADO.NET - DataSource: Local Host nelze připojit (MT služba běží pod Local System)
            // Poznámka: Služba na MT může být spuštěna pod službou Local Service, ale člověk se musí rozhodnout. Takže jsme rozhodli pro
            // variantu připojení na SQL Server s Local System.
            // Local System: Vestavěný účet, který je podobný jako u správce kromě toho, že tento účet nemá žádná přihlašovací práva.
            // Jedná se o nejsilnější místní účet na počítači, má širokou škálu privilegií a může se prezentovat jako počítačový účet
            // v síti. Pokud je spuštěna služba systému proces v místním systému při prezentaci přihlášení k síťovému serveru,
            // použije se účet pro svůj kontext.
            // SQL Server běžící lokálně s Local System může přijímat inteligentní připojení pomocí „(local)“, ale ne pomocí „localhost“ a
            // proto to vyměňuje.
            // Pokud je server nastaven na „localhost“ nebo „127.0.0.1“, tak se změní na „(local)“
            if ("localhost".Equals(server, StringComparison.OrdinalIgnoreCase) ||
                "127.0.0.1".Equals(server, StringComparison.OrdinalIgnoreCase))
            {
                server = "(local)";
            }

            // MSSQLSERVER in any letter case selects the default instance, addressed by server
            // name alone; any other instance name is appended after a backslash.
            if ("mssqlserver".Equals(instance, StringComparison.OrdinalIgnoreCase))
            {
                // (unnamed) default instance
            }
            else
            {
                // named instance
                server = server + @"\" + instance;
            }
            dataSource = server;
            initialCatalog = database;
        }

        /// <summary>
        /// Escapes a string for use inside a JSON string literal; null or empty input is returned
        /// unchanged.
        /// </summary>
        private static string EscapeJsonString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            s = Regex.Replace(s, @"[\x00-\x1F]|""|\\", m =>
            {
                switch (m.Value)
                {
                    case @"""":
                    case @"\": return @"\" + m.Value;
                    case "\b": return @"\b";
                    case "\f": return @"\f";
                    case "\n": return @"\n";
                    case "\r": return @"\r";
                    case "\t": return @"\t";
                    default:
                        int cp = m.Value[0];
                        return string.Format(CultureInfo.InvariantCulture, @"\u{0:X4}", cp);
                }

            });
            return s;
        }
    }
}
