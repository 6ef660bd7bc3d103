// Stand-in for the error-collection web service (SOAP 1.1, document/literal, namespace
// http://exceptions.example/webservices/) that 006's critical-error dialog sends reports to
// (VALVIVEX.Tools.UI.CriticalError.ExceptionService; its URL is appSettings "ExceptionService" or the
// resolver's Url). SaveException(DataSet) stores the report and answers its id; SaveException2 stores it
// and answers the stored data set. Each report's fields (the columns of table "Exception") are kept in
// Reports and written as <id>.xml to the folder in the environment variable EXCEPTIONSERVICE_DIR, if set.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;

namespace LoopbackServers
{
    public class ExceptionService : HttpLoopbackService
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Ns = "http://exceptions.example/webservices/";
        static readonly XNamespace DiffGram = "urn:schemas-microsoft-com:xml-diffgram-v1";
        int lastId;

        public override string Name => "ExceptionService";
        public override int DefaultPort => 18430;

        /// <summary>
        /// The reports received, in order: id and the fields of the report's Exception row.
        /// </summary>
        public ConcurrentQueue<KeyValuePair<string, IDictionary<string, string>>> Reports { get; } =
            new ConcurrentQueue<KeyValuePair<string, IDictionary<string, string>>>();

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod != "POST")
            {
                Reply(context, 200, "ExceptionService stand-in: " + Reports.Count + " report(s) received.", "text/plain");
                return;
            }
            XDocument request;
            try
            {
                request = XDocument.Parse(Body(context.Request));
            }
            catch (Exception e)
            {
                Reply(context, 500, Fault("soap:Client", "Invalid XML: " + e.Message), "text/xml");
                return;
            }
            var operation = request.Root?.Element(Soap + "Body")?.Elements().FirstOrDefault();
            if (operation == null || operation.Name.Namespace != Ns
                || operation.Name.LocalName != "SaveException" && operation.Name.LocalName != "SaveException2")
            {
                Reply(context, 500, Fault("soap:Client", "Unknown operation " + operation?.Name), "text/xml");
                return;
            }
            var dataSet = operation.Element(Ns + "exception");
            var row = dataSet?.Element(DiffGram + "diffgram")?.Elements().FirstOrDefault()?.Element("Exception");
            if (row == null)
            {
                Reply(context, 500, Fault("soap:Client", "The data set holds no Exception row."), "text/xml");
                return;
            }
            string id = Interlocked.Increment(ref lastId).ToString();
            var fields = row.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
            Reports.Enqueue(new KeyValuePair<string, IDictionary<string, string>>(id, fields));
            string dir = Environment.GetEnvironmentVariable("EXCEPTIONSERVICE_DIR");
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
                new XElement("Exception", new XAttribute("id", id), fields.Select(f => new XElement(f.Key, f.Value)))
                    .Save(Path.Combine(dir, id + ".xml"));
            }
            Console.WriteLine("ExceptionService: report " + id + " from " + (fields.TryGetValue("Name", out var name) ? name : "?")
                + ": " + (fields.TryGetValue("ExceptionText", out var text) ? text.Split('\n')[0] : ""));

            object result = operation.Name.LocalName == "SaveException"
                ? (object)id
                : dataSet.Nodes();
            var response = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body",
                    new XElement(Ns + (operation.Name.LocalName + "Response"),
                        new XElement(Ns + (operation.Name.LocalName + "Result"), result)))));
            Reply(context, 200, response.Declaration + response.ToString(SaveOptions.DisableFormatting), "text/xml");
        }

        static string Fault(string code, string message)
        {
            return new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Soap + "Fault",
                    new XElement("faultcode", code), new XElement("faultstring", message)))).ToString(SaveOptions.DisableFormatting);
        }
    }
}
