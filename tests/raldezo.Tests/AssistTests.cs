using System.Linq;
using System.Xml;
using Newtonsoft.Json.Linq;
using raldezo.VelsaTo;
using Xunit;

namespace raldezo.Tests
{
    /// <summary>
    /// The assist's patient scans (what ValvivexAssitConnectorAsync.PerformScan does with a "scanpatient" host action):
    /// the query processor chosen from the module's InitializeDoc posts to servercore/G2/G2Invoke/{dbid}.
    /// </summary>
    public class AssistTests
    {
        const string ScanAction = "{\"name\":\"scanpatient\",\"state\":\"open\",\"actionid\":\"a-17\","
            + "\"properties\":{\"patientid\":[\"7001011234\"],\"sql\":\"SELECT * FROM Vysetreni WHERE 1=1\"}}";

        static IPatientScanQueryProcessor Processor(string dbId)
        {
            var doc = new XmlDocument();
            doc.LoadXml("<InitializeDoc><AisDbid>" + dbId + "</AisDbid><ServerName>127.0.0.1</ServerName><ServerPort>" + Server.Port + "</ServerPort></InitializeDoc>");
            var factory = new PatientQueryProcessorFactory();
            factory.Initialize(doc.DocumentElement);
            return factory.CreatePatientScanQueryProcessor();
        }

        [Fact]
        public void PatientScanAsksTheServerForTheScannedTableOfThePatient()
        {
            string dbId;
            using (var client = Server.Session(Server.InitXml("cache://assist/A")))
                dbId = client.AisDbId;
            var action = JObject.Parse(ScanAction);
            Assert.True(PatientScanQuery.IsScanRequest(action));
            var query = new PatientScanQuery(action, "7");
            // the table comes from the scan's SQL, lower case; the user goes with the query
            Assert.Equal("vysetreni", query.SqlFrom);
            Assert.Equal("7", (string)query.QueryJson.SelectToken("input.userid"));

            var result = Processor(dbId).ProcessPatientQuery(query);
            Assert.Equal("0", result.ModuleErrorCode);
            Assert.Equal("vysetreni", result.TableName);
            Assert.Equal(new[] { "J06.9", "I10" }, result.Rows.Select(r => r["diagnosis"]).ToArray());

            // a database the server does not hold: the scan fails with the module's error code, no rows
            var failed = Processor("00000000000000000000000000000001").ProcessPatientQuery(query);
            Assert.Equal("2", failed.ModuleErrorCode);
            Assert.Empty(failed.Rows);
            Assert.Equal("vysetreni", failed.TableName);
        }
    }
}
