using System;
using System.Collections.Specialized;
using System.Net;
using System.Security.Principal;
using System.ServiceModel.Channels;
using System.Text;
using System.Web;
using ETrzbyServer.Properties;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// Resolves who calls the web service, before the call: the tenant from the query string of the request
    /// address (<c>?AisType=...&amp;AisUrl=...</c>, the AIS URL without its own query string), and the user from the
    /// HTTP Basic credentials, checked by the tenant's <see cref="IETrzbyAuthProvider"/> (or, on the Windows
    /// endpoint, the identity the transport authenticated), with the roles the provider gives.
    /// </summary>
    internal static class CallerAuthentication
    {
        internal const string AIS_TYPE_PARAMETER = "AisType";
        internal const string AIS_URL_PARAMETER = "AisUrl";

        internal const string TENANT_PROPERTY = "Tenant";
        internal const string PRINCIPAL_PROPERTY = "Principal";
        internal const string IDENTITIES_PROPERTY = "Identities";

        internal static Tenant ResolveTenant(MessageProperties properties, MessageHeaders headers)
        {
            var http = GetHttpRequest(properties);
            string query = http != null ? http.QueryString : null;
            if (string.IsNullOrEmpty(query) && headers != null && headers.To != null)
                query = headers.To.Query;

            NameValueCollection parameters = HttpUtility.ParseQueryString((query ?? string.Empty).TrimStart('?'));
            string aisType = parameters[AIS_TYPE_PARAMETER];
            string aisUrl = parameters[AIS_URL_PARAMETER];
            if (string.IsNullOrWhiteSpace(aisType) || string.IsNullOrWhiteSpace(aisUrl))
                throw new InvalidOperationException($"The request address names no tenant: '?{AIS_TYPE_PARAMETER}=...&{AIS_URL_PARAMETER}=...' is required.");

            int queryStart = aisUrl.IndexOf('?');
            if (queryStart >= 0)
                aisUrl = aisUrl.Substring(0, queryStart);

            return new Tenant(aisType.Trim(), aisUrl.Trim());
        }

        /// <summary>
        /// Checks the caller against the tenant's auth provider and gives the caller's principal.
        /// </summary>
        /// <param name="transportIdentity">The identity the transport authenticated (Windows endpoint), or null.</param>
        internal static IPrincipal AuthenticateUser(Tenant tenant, MessageProperties properties, IIdentity transportIdentity)
        {
            var authProvider = ServerContext.GetAuthProvider(tenant.AisType);
            if (authProvider == null)
                throw new InvalidOperationException($"Missing Authentication Provider specification for AIS '{tenant.AisType}' in the application configuration file.");

            IIdentity identity;
            string userName, password;
            if (TryGetBasicCredentials(GetHttpRequest(properties), out userName, out password))
            {
                if (!authProvider.ValidateUser(tenant, userName, password))
                    throw new UserSecurityException(Resources.ACCESS_DENIED, null);
                identity = new GenericIdentity(userName, "Basic");
            }
            else if (transportIdentity != null && transportIdentity.IsAuthenticated && !string.IsNullOrEmpty(transportIdentity.Name))
            {
                identity = transportIdentity;
            }
            else
            {
                throw new UserSecurityException(Resources.ACCESS_DENIED, null);
            }

            string[] roles = authProvider.GetUserRoles(tenant, identity) ?? new string[0];
            return new GenericPrincipal(identity, roles);
        }

        private static HttpRequestMessageProperty GetHttpRequest(MessageProperties properties)
        {
            object value;
            if (properties != null && properties.TryGetValue(HttpRequestMessageProperty.Name, out value))
                return value as HttpRequestMessageProperty;
            return null;
        }

        private static bool TryGetBasicCredentials(HttpRequestMessageProperty http, out string userName, out string password)
        {
            userName = password = null;
            string authorization = http != null ? http.Headers[HttpRequestHeader.Authorization] : null;
            if (string.IsNullOrWhiteSpace(authorization) || !authorization.TrimStart().StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return false;

            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Trim().Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }
            int colon = decoded.IndexOf(':');
            if (colon <= 0)
                return false;

            userName = decoded.Substring(0, colon);
            password = decoded.Substring(colon + 1);
            return true;
        }
    }
}
