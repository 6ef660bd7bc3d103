// 001's roles and its two authorisation rules (Commands and ManageServer need Admin, every other target User). The
// service gives every signed-in AIS user both roles, so a refusal is shown here on the provider as 004 calls it.
using System.Security.Principal;
using ETrzbyServer;
using ETrzbyServer.Authentication;
using Xunit;

namespace ETrzbyFirebirdPersistor.Tests
{
    public class GalnobexAuthTests
    {
        readonly IETrzbyAuthProvider provider = new GalnobexAuthProvider();

        [Fact]
        public void ValidatedUser_GetsTheAdminAndUserRoles_AnUnauthenticatedOneNone()
        {
            var tenant = FirebirdServer.Tenant();
            Assert.True(provider.ValidateUser(tenant, FirebirdServer.User, FirebirdServer.Password, null));
            Assert.Equal(new[] { "Admin", "User" }, provider.GetUserRoles(tenant, new GenericIdentity(FirebirdServer.User, "Basic"), null));
            Assert.Empty(provider.GetUserRoles(tenant, new GenericIdentity(""), null));
        }

        [Fact]
        public void AisUrl_WithTheDocumentedQueryPart_SignsIn()
        {
            var tenant = new Tenant(FirebirdServer.AisType, FirebirdServer.AisUrl + "/?ServerType=0");
            Assert.True(provider.ValidateUser(tenant, FirebirdServer.User, FirebirdServer.Password, null));
        }

        [Theory]
        [InlineData(SecurityTarget.Commands, true)]
        [InlineData(SecurityTarget.ManageServer, true)]
        [InlineData(SecurityTarget.SendTrzba, false)]
        public void Target_NeedsAdminOrUser(SecurityTarget target, bool needsAdmin)
        {
            var tenant = FirebirdServer.Tenant();
            var identity = new GenericIdentity(FirebirdServer.User, "Basic");
            Assert.True(provider.AuthorizeUser(tenant, new GenericPrincipal(identity, new[] { "Admin", "User" }), target, null, null));
            Assert.Equal(!needsAdmin, provider.AuthorizeUser(tenant, new GenericPrincipal(identity, new[] { "User" }), target, null, null));
            Assert.Equal(needsAdmin, provider.AuthorizeUser(tenant, new GenericPrincipal(identity, new[] { "Admin" }), target, null, null));
            Assert.False(provider.AuthorizeUser(tenant, new GenericPrincipal(identity, new string[0]), target, null, null));
        }
    }
}
