using System;
using System.Collections.Generic;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Security.Principal;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// Puts the resolved tenant, principal and identity into the call's authorization context, where
    /// the web service reads "Tenant" and WCF (PrincipalPermissionMode.Custom) takes "Principal" for the thread
    /// and "Identities" for the primary identity.
    /// </summary>
    internal sealed class TenantAuthorizationPolicy : IAuthorizationPolicy
    {
        private readonly Tenant _tenant;
        private readonly IPrincipal _principal;

        public TenantAuthorizationPolicy(Tenant tenant, IPrincipal principal)
        {
            if (tenant == null) throw new ArgumentNullException("tenant");
            if (principal == null) throw new ArgumentNullException("principal");

            _tenant = tenant;
            _principal = principal;
            Id = Guid.NewGuid().ToString("D");
        }

        public string Id { get; private set; }

        public ClaimSet Issuer => ClaimSet.System;

        public bool Evaluate(EvaluationContext evaluationContext, ref object state)
        {
            evaluationContext.Properties[CallerAuthentication.TENANT_PROPERTY] = _tenant;
            evaluationContext.Properties[CallerAuthentication.PRINCIPAL_PROPERTY] = _principal;
            evaluationContext.Properties[CallerAuthentication.IDENTITIES_PROPERTY] = new List<IIdentity> { _principal.Identity };
            return true;
        }
    }
}
