// Test stand-in for the tenant's sign-in service (the SAMPLE AIS's MSSQLAuthProvider checks users against SQL Server,
// which can't run here): a fixed list of users, passwords and roles. User "7" is the host's user number that
// ComStarter.Login signs in with its fixed password; Commands, ManageServer and (as the tenant's SQL Server may rule)
// ConfigureServer need the Admin role.
using System;
using System.Collections.Generic;
using System.Security.Principal;
using ETrzbyServer;
using ETrzbyServer.Authentication;

namespace ETrzby.Tests
{
    public class SampleSignIn : IETrzbyAuthProvider
    {
        static readonly Dictionary<string, Tuple<string, string[]>> Users = new Dictionary<string, Tuple<string, string[]>>(StringComparer.OrdinalIgnoreCase)
        {
            { "7", Tuple.Create("NoneShallPass", new[] { "Admin", "User" }) },
            { "clerk", Tuple.Create("clerk-pwd", new[] { "User" }) },
        };

        public bool ValidateUser(Tenant tenant, string userName, string password, object state = null) =>
            Users.TryGetValue(userName, out var user) && user.Item1 == password;

        public string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state = null) =>
            Users.TryGetValue(userIdentity.Name, out var user) ? user.Item2 : new string[0];

        public bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state = null) =>
            userPrincipal.IsInRole(target == SecurityTarget.Commands || target == SecurityTarget.ManageServer || target == SecurityTarget.ConfigureServer ? "Admin" : "User");
    }
}
