using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using raldezo.Tokeny;
using raldezo.VelsaTo;
using raldezo.VelsaTo.ADAM;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> Readers of the assist engine's answers, tokens, update information and the login state. </summary>
    public class ReaderTests
    {
        static string Jwt(string payload)
        {
            string B(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return B("{\"alg\":\"none\"}") + "." + B(payload) + ".sig";
        }

        [Fact]
        public void ServerAnswersConvertToTheEnginesXmlWithTheirValues()
        {
            var xml = DpJsonHelper.ConvertJsonToValvivexXml("{\"id\":3000000000,\"x\":0.123456789012,\"d\":\"2024-01-15T10:00:00\"}", 0);
            Assert.Equal("3000000000", xml.SelectSingleNode("callInfo/n/n[@name='id']/@value").Value);
            Assert.Equal("0.123456789012", xml.SelectSingleNode("callInfo/n/n[@name='x']/@value").Value);
            Assert.Equal("JSON_STRING", xml.SelectSingleNode("callInfo/n/n[@name='d']/@type").Value);
        }

        [Fact]
        public void ScanResultsGiveTheirTableAndRows()
        {
            Assert.Empty(new ScanQueryResult(JObject.Parse("{\"moduleErrorCode\":\"E1\"}")).Rows);
            var query = new PatientScanQuery(JObject.Parse("{\"properties\":{\"sql\":\"SELECT * FROM Vysetreni_2024 WHERE 1=1\"}}"), "u");
            Assert.Equal("vysetreni_2024", query.SqlFrom);
            var doc = new XmlDocument();
            doc.LoadXml("<adamResult tableName='Vysetreni'><rows><row><value name='a' value='1'/></row></rows></adamResult>");
            var adam = new AdamScanQueryResult(doc.DocumentElement);
            Assert.Equal("Vysetreni", adam.TableName);
            Assert.Empty(adam.Tables[0].ColumnNames);
        }

        [Fact]
        public void TokenReaderReadsUrlSafePayloadsAndModulesWithoutCount()
        {
            const string tenant = "\"tenantPayload\":{\"corporateAccountSapId\":\"1000123\",\"marketingAttributes\":[],\"modules\":[{\"product\":\"PCDOKTOR\",\"code\":\"ERECEPT\"";
            using (var reader = new SimpleTokenReader(Jwt("{" + tenant + ",\"count\":\"3\"}]},\"note\":\"???\"}")))
                Assert.Equal(3, reader.Modules.Single().Count);
            using (var reader = new SimpleTokenReader(Jwt("{" + tenant + "},{\"product\":\"PCDOKTOR\",\"code\":\"EDOKUMENT\",\"count\":1}]}}")))
                Assert.Equal(new[] { 0, 1 }, reader.Modules.Select(m => m.Count));
        }

        [Fact]
        public void HotfixWithoutChangesIsListed()
        {
            var info = new UpdateInfo(XElement.Parse("<updateInfo><hotfixInfo version='2.4.0.31'/>"
                + "<hotfixInfo version='2.4.0.32'><changes><change dulezitost='2'/></changes></hotfixInfo></updateInfo>"));
            Assert.Equal(new[] { 0, 2 }, info.Hotfixes.Select(h => h.MaximumImportance));
        }

        [Fact]
        public void ServerNameOfANetWithoutItsRegistryKeysIsUnknown()
        {
            Assert.Null(PCDR.PcdrProductFamilyResolver.ResolveServerName(2));
        }

        [Fact]
        public void LogoutForgetsTheUserName()
        {
            var core = new cgmserver.ClientRawCore();
            core.Login("7|novak");
            Assert.Equal("novak", core.AisAuthUserId);
            core.Login(null);
            Assert.Equal("", core.AisAuthUserId);
        }
    }
}
