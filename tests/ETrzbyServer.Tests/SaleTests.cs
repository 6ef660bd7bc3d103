using System;
using System.Linq;
using System.ServiceModel;
using Xunit;

namespace ETrzbyServer.Tests
{
    [Collection("server")]
    public class SaleTests
    {
        const string Eic = "CZ683555118";
        readonly ServerFixture server;
        public SaleTests(ServerFixture server) { this.server = server; server.EnsureSigningRule(Eic); }

        [Fact]
        public void QueuedSale_IsSentToThePortal_AndItsPokComesBack()
        {
            var sale = ServerFixture.NewSale(Eic);
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));

            var result = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));

            Assert.True(result.ResultType == ProcessingResultEnumType.PokReceived, result.ResultType + ": " + result.ExceptionMessage);
            Assert.Matches("^[0-9a-f]{8}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{12}-[0-9a-f]{2}$", result.SuccessResponse.pok);
            Assert.True(result.SuccessResponse.test);
            Assert.True(result.IsClosed);
            var record = Assert.Single(server.Call("clerk", c => c.LoadTrzbaRecordsByGuids(ServerFixture.Context(), new[] { sale.GUID })));
            Assert.Equal(result.SuccessResponse.pok, record.pok);
            Assert.Equal(123.46m, record.celk_trzba);
        }

        [Fact]
        public void WholeAmount_GoesOutWithTwoDecimals_AndIsConfirmed()
        {
            var sale = ServerFixture.NewSale(Eic);
            sale.celk_trzba = 100m; // the portal's amount pattern wants "100.00"
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));

            var result = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));

            Assert.True(result.ResultType == ProcessingResultEnumType.PokReceived, result.ResultType + ": " + result.ErrorResponse?.Chyba?.Chyba);
        }

        [Fact]
        public void SendAttempts_AreListed_WithTheSignedRequestAndTheAnswer()
        {
            var sale = ServerFixture.NewSale(Eic, testPortal: false);
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));
            var result = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));
            Assert.False(result.SuccessResponse.test);

            var attempt = Assert.Single(server.Call("clerk", c => c.LoadZpravaRecords(ServerFixture.Context(), sale.GUID)));
            Assert.True(attempt.prvni_zaslani);
            Assert.Equal(result.SuccessResponse.pok, attempt.RESP_pok);

            var detail = server.Call("clerk", c => c.LoadZpravaRecord(ServerFixture.Context(), attempt.uuid_zpravy));
            Assert.Contains("<ds:Signature", detail.Request.Replace("<Signature", "<ds:Signature"));
            Assert.Contains("BinarySecurityToken", detail.Request);
            Assert.Contains("Potvrzeni", detail.Response);
            Assert.Equal(attempt.uuid_zpravy.ToString("D"), detail.RESP_uuid_zpravy);
        }

        [Fact]
        public void SaleInVerificationMode_IsRefusedWithCode0_AndSuspended()
        {
            var sale = ServerFixture.NewSale(Eic);
            sale.overeni = true;
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));

            var result = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));

            Assert.Equal(ProcessingResultEnumType.PortalErrorReceived, result.ResultType);
            Assert.Equal(0, result.ErrorResponse.Chyba.kod);
            Assert.True(result.IsSuspended);
            Assert.False(result.IsClosed);
        }

        [Fact]
        public void RequeuedSale_GivesTheResultOfItsNewAttempt()
        {
            var sale = ServerFixture.NewSale(Eic);
            sale.overeni = true;
            server.Call("clerk", c => c.QueueTrzba(ServerFixture.Context(), sale));
            var first = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));
            System.Threading.Thread.Sleep(1100); // the portal's refusal time has whole seconds

            server.Call("clerk", c => c.ReQueueTrzba(ServerFixture.Context(), sale.GUID));
            server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 30));
            System.Threading.Thread.Sleep(500);
            var again = server.Call("clerk", c => c.GetTrzbaResult(ServerFixture.Context(), sale.GUID, 0));

            Assert.True(again.IsSuspended);
            Assert.NotEqual(first.ErrorResponse.dat_odmit, again.ErrorResponse.dat_odmit);
        }
    }
}
