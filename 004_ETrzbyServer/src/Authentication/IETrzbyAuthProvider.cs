using System.Security.Principal;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// Authentication and authorization of the web service's callers for one AIS type. Implementations
    /// are named in the AIS definitions of the configuration and created by type name.
    /// </summary>
    public interface IETrzbyAuthProvider
    {
        /// <summary>Checks the user's name and password against the tenant's AIS.</summary>
        bool ValidateUser(Tenant tenant, string userName, string password, object state = null);

        /// <summary>Gives the roles ("Admin", "User") of an authenticated user.</summary>
        string[] GetUserRoles(Tenant tenant, IIdentity userIdentity, object state = null);

        /// <summary>Decides whether the user may reach the target.</summary>
        bool AuthorizeUser(Tenant tenant, IPrincipal userPrincipal, SecurityTarget target, string targetParams, object state = null);
    }
}
