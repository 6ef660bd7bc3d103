using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using raldezo.Tokeny;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> The rules the jobs rest on: init XML, manifest look-ups, module mapping, request building, token reading, error mapping. </summary>
    public class RuleTests
    {
        static XmlElement Xml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        [Fact]
        public void InitXmlGivesTheStructAndThePlan()
        {
            var init = Server.InitXml("cache://rules/A", "etrzby", "interaction");
            var s = new InitStructWrapper(init);
            Assert.Equal("PCDOKTOR", s.AisType);
            Assert.Equal(Server.Port.ToString(), s.ServerPort);
            Assert.Equal(new[] { "etrzby", "interaction" }, s.Modules.Select(m => m.ModuleName));
            // a server given, no key: no lookup, no AisStart/Update; one AisInitModule per module, ping last
            Assert.Equal(new[] { "GetAisInfoByUrl", "AisSubscribe", "AisInitModule|etrzby|1", "AisInitModule|interaction|1", "PingWarmup" },
                PlanedOperaionKey.GeneratePlanFromInitXml(init).Select(k => k.Key));
            var keyed = Xml("<Init><Key>k</Key><Modules/></Init>");
            Assert.Equal(new[] { "LookupServer", "GetAisInfoByUrl", "AisSubscribe", "AisStart", "Update", "PingWarmup" },
                PlanedOperaionKey.GeneratePlanFromInitXml(keyed).Select(k => k.Key));
            // a product code that is no GUID is refused
            Assert.Throws<ArgumentException>(() => new InitStructWrapper(Xml("<Init><Products><Product>x</Product></Products></Init>")).Products);
        }

        [Fact]
        public void ManifestLookUps()
        {
            var manifest = Xml("<aisDb><deploy><product productCode='{P}'><s pv='2.4.0.31' ls='20240518090000' td='/t' hn=''/></product></deploy></aisDb>");
            Assert.True(ClientRaw.IsServerProductInstalled(manifest, "{P}", null));
            Assert.True(ClientRaw.IsServerProductInstalled(manifest, "{P}", "2.4.0.30"));
            Assert.True(ClientRaw.IsServerProductInstalled(manifest, "{P}", "2.4.0.31"));
            Assert.False(ClientRaw.IsServerProductInstalled(manifest, "{P}", "2.4.0.32"));
            Assert.False(ClientRaw.IsServerProductInstalled(manifest, "{Q}", null));
            Assert.True(ClientRaw.IsServerProductMindateInstalled(manifest, "{P}", "201609061200"));
            Assert.False(ClientRaw.IsServerProductMindateInstalled(manifest, "{P}", "20250101"));
            Assert.True(ClientRaw.IsServerProductMindateInstalled(manifest, "{P}", "20240518090000"));
            // ebooking needs its server product; a module without one is always deployed
            Assert.False(ClientRaw.IsServerModuleDeployed("ebooking", 1, manifest));
            Assert.True(ClientRaw.IsServerModuleDeployed("interaction", 1, manifest));
        }

        [Fact]
        public void ModuleNamesMapToAssembliesAndStarters()
        {
            Assert.Equal("ETrzby", ModuleInitializer.GetAssemblyName("etrzby"));
            Assert.Equal("ETrzby.ComStarter", ModuleInitializer.GetTypeName("etrzby"));
            Assert.Equal("valvivex.eNeschopenka", ModuleInitializer.GetAssemblyName("eneschopenka"));
            Assert.Equal("valvivex.eNeschopenka.eNeschopenkaSender", ModuleInitializer.GetTypeName("eneschopenka"));
            Assert.Equal("valvivex.interaction", ModuleInitializer.GetAssemblyName("interaction"));
            Assert.Equal("valvivex.interaction.ComStarter", ModuleInitializer.GetTypeName("interaction"));
            var ebooking = new ModuleInitializer("ebooking");
            Assert.False(ebooking.IsInitPossible(new Version("1.0.1.2505")));
            Assert.True(ebooking.IsInitPossible(new Version("1.0.1.2506")));
        }

        [Fact]
        public void InitializeDocCarriesTheServerAndTheNetType()
        {
            var manifest = Xml("<aisDb><aisType>PCDOKTOR</aisType></aisDb>");
            var init = new ModuleInitializer("interaction").GenerateInitializeElement("abc", manifest, "PCDOKTOR", "cache://x/y", "127.0.0.1", "18471", false);
            Assert.Equal("InitializeDoc", init.Name);
            Assert.Equal("abc", init.SelectSingleNode("AisDbid").InnerText);
            Assert.Equal("1", init.SelectSingleNode("NetType").InnerText);
            Assert.Equal("18471", init.SelectSingleNode("ServerPort").InnerText);
            Assert.NotNull(init.SelectSingleNode("aisDb/aisType"));
            Assert.Throws<ArgumentException>(() => new ModuleInitializer("interaction").GenerateInitializeElement("abc", manifest, "PCDOKTOR", "http://x", "h", "1", false));
        }

        [Fact]
        public void RequestsAreBuiltInTheServicesNamespace()
        {
            var start = new Messages.AisStartRequest(Guid.Empty, "SN", "KEY", new[] { "{A}", "{B}" });
            var doc = new XmlDocument();
            doc.LoadXml(start.RequestString);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("c", "http://cz.valvivex.com/");
            ns.AddNamespace("a", "http://schemas.microsoft.com/2003/10/Serialization/Arrays");
            Assert.Equal("SN", doc.SelectSingleNode("//c:AisStart/c:serial", ns).InnerText);
            Assert.Equal(2, doc.SelectNodes("//c:AisStart/c:productCode/a:string", ns).Count);
            Assert.Equal("http://cz.valvivex.com/IAuth/AisStart", start.SoapAction);

            using (var token = new RequestBuilder())
            {
                token.Add("aisType", "PCDOKTOR", true);
                token.Add("refresh", true);
                Assert.Equal("PCDOKTOR", (string)Newtonsoft.Json.Linq.JObject.Parse(token.ToString())["aisType"]);
                Assert.Throws<ArgumentNullException>(() => token.Add("aswKey", "", true));
            }
        }

        [Fact]
        public void TheServersAnswerIsReadInTheServicesNamespace()
        {
            var answer = "<s:Envelope xmlns:s='http://schemas.xmlsoap.org/soap/envelope/'><s:Body><AisGetInfoByUrlResponse xmlns='http://cz.valvivex.com/'>"
                + "<AisGetInfoByUrlResult>true</AisGetInfoByUrlResult><AisManifest><aisDb xmlns=''/></AisManifest><ServerName>srv</ServerName>"
                + "<ServerPort>1</ServerPort><AisDbId>6f1d2c3e-8a4b-4c5d-9e6f-0a1b2c3d4e5f</AisDbId></AisGetInfoByUrlResponse></s:Body></s:Envelope>";
            var response = new Messages.AisGetInfoByUrlResponse(answer);
            Assert.True(response.IsSuccesful);
            Assert.Equal("srv", response.ServerName);
            Assert.Equal(new Guid("6f1d2c3e-8a4b-4c5d-9e6f-0a1b2c3d4e5f"), response.AisDbId);
        }

        static string Jwt(string payload)
        {
            string B(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return B("{\"alg\":\"none\"}") + "." + B(payload) + ".sig";
        }

        [Fact]
        public void TokenReaderReadsTheTenantModulesAndTimes()
        {
            var token = Jwt("{\"iat\":1700000000,\"exp\":1700003600,\"tenantPayload\":{\"tenantSapId\":\"T1\",\"corporateAccountSapId\":\"1000123\","
                + "\"modules\":[{\"product\":\"PCDOKTOR\",\"code\":\"ERECEPT\",\"count\":\"3\"}],\"marketingAttributes\":[{\"name\":\"segment\",\"value\":\"GP\"}]}}");
            using (var reader = new G2TokenReader(token))
            {
                Assert.Equal("1000123", reader.CorporateAccountSapId);
                Assert.Equal(3, reader.FindModules("erecept").Single().Count);
                Assert.Equal("GP", reader.FindMarketingAttribute("SEGMENT").Value);
                Assert.Equal(3600, (reader.ValidTo.Value - reader.ValidFrom.Value).TotalSeconds);
                Assert.True(reader.Expired);
                var xml = reader.ToXml(reader.Payload);
                Assert.Equal(token, xml.SelectSingleNode("data/token").InnerText);
                Assert.Equal("T1", xml.SelectSingleNode("data/tenantPayload/tenantSapId").InnerText);
            }
            using (var broken = new SimpleTokenReader("onlyonepart"))
                Assert.True(broken.Payload.ContainsKey("errorMessage"));
        }

        [Fact]
        public void WebErrorsMapToTheCodeAndTheServersMessage()
        {
            Server.Start();
            var request = (HttpWebRequest)WebRequest.Create($"https://127.0.0.1:{Server.Port}/ncc/token/get");
            request.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            request.Method = "POST";
            request.ContentLength = 0;
            var error = Assert.Throws<WebException>(() => request.GetResponse().Dispose());
            // the invoker keeps the body of the error answer; the writer gets it with the exception
            string body = new System.IO.StreamReader(error.Response.GetResponseStream()).ReadToEnd();
            var writer = new WebExceptionWriter(error, request.RequestUri.AbsoluteUri);
            Assert.Equal(403, writer.ErrorCode);
            var xml = writer.toXml(body);
            Assert.Equal("403", xml.SelectSingleNode("result/errorCode").InnerText);
            Assert.Contains("Licence nebyla ověřena.", xml.OuterXml);
        }
    }
}
