// The card-payment jobs (EPlatby) against the payment-terminal stand-in, as the host runs them on the object that
// ComStarter.CreateEPlatbyStarter gives.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using EPlatby;
using EPlatby.Communication;
using Host;
using Xunit;

namespace ETrzby.Tests
{
    [Collection("server")]
    public class PaymentTests
    {
        static readonly string Terminal = "127.0.0.1:" + ServerFixture.TerminalPort;

        public PaymentTests(ServerFixture server) { }

        static ComEPlatbyStarter Starter() => (ComEPlatbyStarter)new ComStarter { AutoResolveExceptions = false }.CreateEPlatbyStarter(0);

        [Fact]
        public void Card_payment_is_approved_with_the_amount_paid()
        {
            var response = Starter().CardPayment(0, Terminal, new CardPaymentRequest { TotalAmount = 250.5m, Currency = "CZK", InvoiceNumber = "F-1" });
            Assert.Equal("250.50", response.TotalAmount);
            Assert.Equal("CZK", response.Currency);
            Assert.Equal("LOOP0001", response.TerminalID);
            Assert.False(string.IsNullOrEmpty(response.STAN));
        }

        [Fact]
        public void Declined_payment_is_shown_and_thrown()
        {
            CardServiceResponseUserException error = null;
            var seen = Ui.Run(() => error = Assert.Throws<CardServiceResponseUserException>(() =>
                Starter().CardPayment(0, Terminal, new CardPaymentRequest { TotalAmount = 0m, Currency = "CZK" })));
            Assert.NotEmpty(seen);
            Assert.Contains(Terminal, error.Message);
            Assert.Equal("Failure", error.Response.OverallResult);
        }

        [Fact]
        public void Print_and_xml_payment()
        {
            var starter = Starter();
            var print = new PrintRequest();
            print.AddTextLine("Děkujeme");
            starter.Print(0, Terminal, print);

            var output = new MemoryStream();
            starter.CardPaymentXml(0, Terminal, Streams.Of("<CardPaymentRequest><TotalAmount>10</TotalAmount><Currency>EUR</Currency></CardPaymentRequest>"), new ManagedIStream(output));
            Assert.Contains("OverallResult=\"Success\"", Streams.Text(output));
        }

        [Fact]
        public void Answer_whose_declaration_is_standalone_is_read()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var terminal = Task.Run(() =>
            {
                using (var stream = new NetworkStream(listener.AcceptSocket(), true))
                {
                    var reader = new BinaryReader(stream);
                    reader.ReadBytes(IPAddress.NetworkToHostOrder(reader.ReadInt32()));
                    var answer = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><CardServiceResponse RequestType=\"TicketReprint\" OverallResult=\"Success\"/>");
                    new BinaryWriter(stream).Write(IPAddress.HostToNetworkOrder(answer.Length));
                    stream.Write(answer, 0, answer.Length);
                }
            });
            var print = new PrintRequest();
            print.AddTextLine("Děkujeme");

            var seen = Ui.Run(() => Starter().Print(0, "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, print));

            Assert.Empty(seen);
            terminal.Wait();
            listener.Stop();
        }

        [Fact]
        public void Reconciliation_with_closure_shows_its_result()
        {
            IReconciliationResponse response = null;
            var seen = Ui.Run(() => response = Starter().Reconciliation(0, Terminal, true));
            Assert.Contains("ReconciliationResponseFrm", seen);
            Assert.True(response.WithClosure);
            Assert.Equal("LOOP0001", response.TerminalID);
        }

        [Fact]
        public void Failed_service_response_survives_serializing_its_exception()
        {
            var error = new ServiceResponseUserException(new ServiceResponse { RequestType = ServiceRequestTypeEnum.Reconciliation, OverallResult = "Failure" });
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var stream = new MemoryStream();
            formatter.Serialize(stream, error);
            stream.Position = 0;
            var copy = (ServiceResponseUserException)formatter.Deserialize(stream);
            Assert.Equal("Failure", error.Response?.OverallResult);
            Assert.Equal("Failure", copy.Response?.OverallResult);
        }
    }
}
