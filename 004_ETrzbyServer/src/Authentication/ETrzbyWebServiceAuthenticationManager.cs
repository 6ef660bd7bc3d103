using System.Collections.ObjectModel;
using System.IdentityModel.Policy;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// Resolves the tenant and the user of each request before the call (<see cref="CallerAuthentication"/>)
    /// and hands them to the call through a <see cref="TenantAuthorizationPolicy"/>, which replaces the
    /// transport's policies so that the resolved identity is the call's only (primary) identity.
    /// Mono's WCF has no ServiceAuthenticationManager; there <see cref="ETrzbyWebServiceAuthenticationBehavior"/>
    /// does the same work.
    /// </summary>
    public class ETrzbyWebServiceAuthenticationManager : ServiceAuthenticationManager
    {
        public override ReadOnlyCollection<IAuthorizationPolicy> Authenticate(ReadOnlyCollection<IAuthorizationPolicy> authPolicy, System.Uri listenUri, ref Message message)
        {
            IIdentity transportIdentity = null;
            var security = message.Properties.Security;
            if (security != null && security.ServiceSecurityContext != null)
                transportIdentity = security.ServiceSecurityContext.PrimaryIdentity;

            var tenant = CallerAuthentication.ResolveTenant(message.Properties, message.Headers);
            var principal = CallerAuthentication.AuthenticateUser(tenant, message.Properties, transportIdentity);

            return new ReadOnlyCollection<IAuthorizationPolicy>(new IAuthorizationPolicy[] { new TenantAuthorizationPolicy(tenant, principal) });
        }
    }
}
