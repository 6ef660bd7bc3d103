using System.IdentityModel.Selectors;

namespace ETrzbyServer.Authentication
{
    /// <summary>
    /// Lets every user name and password through the transport: the user is checked, per tenant, by
    /// <see cref="ETrzbyWebServiceAuthenticationManager"/> through the tenant's auth provider.
    /// </summary>
    public class NoneUserNamePasswordValidator : UserNamePasswordValidator
    {
        public override void Validate(string userName, string password)
        {
        }
    }
}
