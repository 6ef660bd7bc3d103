// Test stand-in for the tenant's sign-in service (the SAMPLE AIS's MSSQLAuthProvider checks users against SQL Server,
// which can't run here): a fixed list of users, passwords and roles; Commands and ManageServer need the Admin role,
// everything else the User role.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using ETrzbyServer;
using ETrzbyServer.Authentication;

namespace ETrzbyServer.Tests
{
    public class SampleSignIn : IETrzbyAuthProvider
    {
        static readonly Dictionary<string, Tuple<string, string[]>> Users = new Dictionary<string, Tuple<string, string[]>>(StringComparer.OrdinalIgnoreCase)
        {
            { "admin", Tuple.Create("admin-pwd", new[] { "Admin", "User" }) },
            { "clerk", Tuple.Create("clerk-pwd", new[] { "User" }) },
            { "guest", Tuple.Create("guest-pwd", new string[0]) },
        };

        public bool ValidateUser(Tenant tenant, string userName, string password, object state = null)
        {
            return Users.TryGetValue(userName, out var user) && user.Item1 == password;
        }

        public string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state = null)
        {
            return Users.TryGetValue(userIdentity.Name, out var user) ? user.Item2 : new string[0];
        }

        public bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state = null)
        {
            return userPrincipal.IsInRole(target == SecurityTarget.Commands || target == SecurityTarget.ManageServer ? "Admin" : "User");
        }
    }
}
