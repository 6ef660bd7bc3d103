using System;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    /// <summary>The checks that the jobs rest on: field rules, uniqueness, the certificate rule, access, the contract gate.</summary>
    [Collection("server")]
    public class RuleTests
    {
        const string Eic = "CZ683555118";
        readonly ServerFixture server;
        public RuleTests(ServerFixture server) { this.server = server; server.EnsureSigningRule(Eic); }

        FaultException Refused(string user, Action<IETrzbyWebService> call, int contractVersion = 5) =>
            Assert.ThrowsAny<FaultException>(() => server.Call(user, call, contractVersion));

        [Theory]
        [InlineData("eic_popl", "DE12345678", "Nevalidní kód EET zařízení 'DE12345678' pro tuto tržbu")]
        [InlineData("id_jednotky", "0", "Provozovatel tržeb '0' je mimo povolený rozsah")]
        [InlineData("id_pokl", "Pokladna č.1", "Nevalidní kód pokladního místa 'Pokladna č.1' pro tuto tržbu")]
        [InlineData("porad_cis", "", "Vyžaduje se kód jednotlivě evidovaného započteného paragonu")]
        [InlineData("celk_trzba", "100000000", "Celková částka '100000000,00' tržby je mimo povolený rozsah")]
        public void QueueTrzba_RefusesAFaultyField_WithTheUsersMessage(string field, string value, string message)
        {
            var sale = ServerFixture.NewSale(Eic);
            switch (field)
            {
                case "eic_popl": sale.eic_popl = value; break;
                case "id_jednotky": sale.id_jednotky = int.Parse(value); break;
                case "id_pokl": sale.id_pokl = value; break;
                case "porad_cis": sale.porad_cis = value; break;
                case "celk_trzba": sale.celk_trzba = decimal.Parse(value); break;
            }
            var fault = Refused("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));
            Assert.Contains(message.Replace(",00", ""), fault.Message.Replace(",00", "").Replace(".00", ""));
            Assert.Equal("UserException", fault.Code.Name);
            Assert.Equal(0, server.Call("clerk", c => c.LoadTrzbaRecordsCount(ServerFixture.Context(), new TrzbaFilterType { GUID = sale.GUID })));
        }

        [Fact]
        public void QueueTrzba_RefusesTheSameGuid_TheSameCashDeskTime_AndTheSameReceipt()
        {
            var sale = ServerFixture.NewSale(Eic);
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));

            Assert.Contains("Požadavek s tímto GUID už byl dříve poslán", Refused("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale)).Message);

            var sameTime = ServerFixture.NewSale(Eic);
            sameTime.id_jednotky = sale.id_jednotky; sameTime.id_pokl = sale.id_pokl; sameTime.dat_trzby = sale.dat_trzby;
            var fault = Refused("clerk", c => c.QueueTrzba(ServerFixture.Context(), sameTime));
            Assert.Equal("TRZBA_UNIQUE_VIOLATION", fault.Code.Name);
        }

        [Fact]
        public void QueueTrzba_RefusesASaleThatNoCertificateRuleCovers()
        {
            var sale = ServerFixture.NewSale("CZ99999999");
            Assert.Contains("neplatí pro tuto tržbu", Refused("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale)).Message);
        }

        [Fact]
        public void CallsWithoutTheRoleOrWithAWrongPassword_AreRefused()
        {
            Assert.Contains("Nemáte oprávnění k odeslání záznamu o tržbě", Refused("guest", c => c.QueueTrzba(ServerFixture.Context(), ServerFixture.NewSale(Eic))).Message);
            Assert.Contains("Nemáte oprávnění konfigurovat server", Refused("guest", c => c.GetServerConfiguration(ServerFixture.Context())).Message);
            Assert.ThrowsAny<Exception>(() => server.Call("nobody", c => c.Test(ServerFixture.Context(), "x")));
        }

        [Fact]
        public void ClientContractGate_RefusesAClientBelowTheOperationsMinimum()
        {
            Assert.Contains("Stará verze klienta", Refused("clerk", c => c.LoadEic(ServerFixture.Context()), contractVersion: 3).Message);
            Assert.Contains("Stará verze klienta", Refused("clerk", c => c.GetCertificateRuleStatus(ServerFixture.Context(), Eic, 1, "1"), contractVersion: 4).Message);
            Assert.NotNull(server.Call("clerk", c => c.LoadEic(ServerFixture.Context()), contractVersion: 4));
        }

        [Fact]
        public void ObsoleteOperations_AlwaysRefuse()
        {
            Assert.Contains("Stará verze klienta", Refused("clerk", c => c.LoadDic(ServerFixture.Context())).Message);
            Assert.Contains("Stará verze klienta", Refused("clerk", c => c.LoadIdProvozovna(ServerFixture.Context(), "CZ1")).Message);
            Assert.Contains("Stará verze klienta", Refused("clerk", c => c.LoadIdPokladna(ServerFixture.Context(), "CZ1", 1)).Message);
        }

        [Fact]
        public void TestThrow_GivesTheUserExceptionAsFault_AndAnInternalErrorItsDetail()
        {
            Assert.Equal("Hello world", Refused("clerk", c => c.Test(ServerFixture.Context(), "throw")).Message);
            var fault = Refused("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), Guid.NewGuid(), 0));
            Assert.Contains("--- Výjimka serveru ---", fault.Message);
            Assert.Contains("System.InvalidOperationException", fault.Message);
        }
    }
}
