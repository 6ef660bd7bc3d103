// Stand-in for a card payment terminal (EFTPOS, reached by 020's card-payment module, EPlatby): a TCP server on
// 127.0.0.1 speaking length-prefixed XML (4-byte big-endian length, then the message). It answers a
// CardServiceRequest with a CardServiceResponse (approved when the amount is positive, declined otherwise; a
// TicketReprint prints its Output lines to the stand-in's output) and a ServiceRequest (reconciliation, diagnosis) with a ServiceResponse, echoing
// the request's type, workstation, request ID and amount. Totals of approved payments are kept per run and
// reported by the reconciliation; a reconciliation with closure starts a new batch.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace LoopbackServers
{
    public class PaymentTerminalService : ILoopbackService
    {
        const string TerminalId = "LOOP0001";
        TcpListener listener;
        int stan;
        int batch = 1;
        decimal batchTotal;
        int batchCount;
        readonly object sync = new object();

        public string Name => "payment-terminal";
        public int DefaultPort => 18505;

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = Name }.Start();
        }

        public void Stop()
        {
            try { listener?.Stop(); } catch (Exception) { }
        }

        void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] request = ReadMessage(stream);
                        if (request == null)
                            return;
                        byte[] response = Encoding.UTF8.GetBytes(Answer(XDocument.Parse(Encoding.UTF8.GetString(request)).Root).ToString(SaveOptions.DisableFormatting));
                        var length = new[] { (byte)(response.Length >> 24), (byte)(response.Length >> 16), (byte)(response.Length >> 8), (byte)response.Length };
                        stream.Write(length, 0, 4);
                        stream.Write(response, 0, response.Length);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException)
                {
                }
            }
        }

        static byte[] ReadMessage(Stream stream)
        {
            byte[] header = ReadExact(stream, 4);
            if (header == null)
                return null;
            int length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
            return ReadExact(stream, length);
        }

        static byte[] ReadExact(Stream stream, int count)
        {
            var data = new byte[count];
            for (int offset = 0; offset < count;)
            {
                int read = stream.Read(data, offset, count - offset);
                if (read <= 0)
                    return null;
                offset += read;
            }
            return data;
        }

        XElement Answer(XElement request)
        {
            string now = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            lock (sync)
            {
                string stanText = (++stan).ToString("D6", CultureInfo.InvariantCulture);
                var terminal = new XElement("Terminal", new XAttribute("TerminalID", TerminalId), new XAttribute("TerminalBatch", batch), new XAttribute("STAN", stanText));
                if (request.Name.LocalName == "CardServiceRequest")
                {
                    string type = (string)request.Attribute("RequestType");
                    XElement total = request.Element("TotalAmount");
                    decimal amount = total == null ? 0 : decimal.Parse(total.Value, CultureInfo.InvariantCulture);
                    bool printOnly = type == "TicketReprint";
                    if (printOnly) // the terminal's printer is its output here
                        foreach (XElement line in request.Elements("Output").Elements("TextLine"))
                            Console.WriteLine("payment-terminal: print " + line.Value);
                    bool approved = printOnly || amount > 0;
                    if (approved && !printOnly)
                    {
                        batchTotal += type == "PaymentRefund" ? -amount : amount;
                        batchCount++;
                    }
                    var response = Envelope("CardServiceResponse", request, approved ? "Success" : "Failure");
                    response.Add(terminal);
                    if (!printOnly)
                        response.Add(new XElement("Tender",
                            new XElement("TotalAmount", new XAttribute("Currency", (string)total?.Attribute("Currency") ?? "CZK"), new XAttribute("PaymentAmount", Format(amount)), Format(amount)),
                            new XElement("Authorisation",
                                new XAttribute("AcquirerID", "LOOPBANK"), new XAttribute("CardPAN", "************0005"), new XAttribute("TimeStamp", now),
                                new XAttribute("ApprovalCode", approved ? "A" + stanText : ""), new XAttribute("CardCircuit", "VISA"),
                                new XAttribute("ResponseCode", approved ? "00" : "13"),
                                new XAttribute("ResponseComment", approved ? "Approved" : "Invalid amount"))));
                    return response;
                }
                if (request.Name.LocalName == "ServiceRequest")
                {
                    string type = (string)request.Attribute("RequestType");
                    var response = Envelope("ServiceResponse", request, "Success");
                    response.Add(terminal);
                    response.Add(new XElement("Tender", new XElement("Authorisation", new XAttribute("AcquirerID", "LOOPBANK"), new XAttribute("TimeStamp", now), new XAttribute("ResponseCode", "00"))));
                    if (type == "Reconciliation" || type == "ReconciliationWithClosure")
                    {
                        response.Add(new XElement("Agent", new XElement("ServiceName", "Reconciliation"), new XElement("ConfirmationNumber", batchCount.ToString(CultureInfo.InvariantCulture)), new XElement("Amount", Format(batchTotal))));
                        if (type == "ReconciliationWithClosure")
                        {
                            batch++;
                            batchTotal = 0;
                            batchCount = 0;
                        }
                    }
                    return response;
                }
                return Envelope(request.Name.LocalName.Replace("Request", "Response"), request, "FormatError");
            }
        }

        static XElement Envelope(string name, XElement request, string result) =>
            new XElement(name,
                new XAttribute("RequestType", (string)request.Attribute("RequestType") ?? ""),
                new XAttribute("WorkstationID", (string)request.Attribute("WorkstationID") ?? ""),
                new XAttribute("RequestID", (string)request.Attribute("RequestID") ?? ""),
                new XAttribute("OverallResult", result));

        static string Format(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
    }
}
