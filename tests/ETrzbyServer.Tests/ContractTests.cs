using System;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    [Collection("server")]
    public class ContractTests
    {
        readonly ServerFixture server;
        public ContractTests(ServerFixture server) { this.server = server; }

        [Fact]
        public void GetContractVersion_GivesVersion5()
        {
            var version = server.Call("clerk", c => c.GetContractVersion(ServerFixture.Context()), contractVersion: 0);
            Assert.Equal(5, version.VersionNumber);
            Assert.True(version.ServerBuildTimeUtc > new DateTime(2020, 1, 1));
        }

        [Fact]
        public void Test_EchoesTextUserRolesAndTenant()
        {
            var text = server.Call("admin", c => c.Test(ServerFixture.Context(), "hello"));
            Assert.Contains("You send text 'hello'", text);
            Assert.Contains("Your identity is 'admin'", text);
            Assert.Contains("Your roles: Admin, User", text);
            Assert.Contains("Your machine name is 'pc-test'", text);
            Assert.Contains("AisType = 'SAMPLE'", text);
            Assert.Contains("AisUrl = '" + ServerFixture.AisUrl + "'", text);
        }
    }
}
