using System.Linq;
using System.Xml;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>The unsigned calls: DPN and NP queries, notifications, employer IDs (ICPE) and the test call.</summary>
    [Collection("module")]
    public class QueryTests
    {
        static XmlDocument Call(int rc, string xml)
        {
            Assert.True(rc == 0, xml);
            return Module.Xml(xml);
        }

        static string Rc(string rc) => "<PozadavekData><RodneCislo>" + rc + "</RodneCislo></PozadavekData>";

        [Fact]
        public void DpnQueriesFindTheSubmissionsOfThePatient()
        {
            var dpn = Module.Sender().DPN;
            Assert.Equal(0, dpn.PripravPodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1", "7501015555"), Module.User(), out _));

            var podani = Call(dpn.VratPodaniDleRcStr(Rc("7501015555"), Module.User(), out string x1), x1);
            Assert.Equal("1", podani.SelectSingleNode("//IkreDpnVratPodaniOdpoved/OdpovedData/CelkovyPocetZaznamu").InnerText);
            Assert.Equal("RDPN1", podani.SelectSingleNode("//PodaniDpn/TypPodani").InnerText);
            string cislo = podani.SelectSingleNode("//PodaniDpn/CisloRozhodnuti").InnerText;

            var pripady = Call(dpn.VratPripadyDleRcStr(Rc("7501015555"), Module.User(), out string x2), x2);
            Assert.Equal(cislo, pripady.SelectSingleNode("//PripadDpn/CisloRozhodnuti").InnerText);
            var neukoncene = Call(dpn.VratNeukonceneDpnDleRcStr(Rc("7501015555"), Module.User(), out string x3), x3);
            Assert.NotNull(neukoncene.SelectSingleNode("//PripadDpn"));
            var detail = Call(dpn.VratDetailPripaduStr("<PozadavekData><CisloRozhodnuti>" + cislo + "</CisloRozhodnuti></PozadavekData>", Module.User(), out string x4), x4);
            Assert.NotNull(detail.SelectSingleNode("//IkreDpnVratDetailPripaduOdpoved/OdpovedData/DetailPripaduDpn"));
            var adresa = Call(dpn.VratAdresuPojistenceStr(Rc("7501015555"), Module.User(), out string x5), x5);
            Assert.Equal("7501015555", adresa.SelectSingleNode("//OdpovedData/RodneCislo").InnerText);
            var zamestnavatele = Call(dpn.VratZamestnavatelePojistenceStr(Rc("7501015555"), Module.User(), out string x6), x6);
            Assert.Equal("12345678", zamestnavatele.SelectSingleNode("//Zamestnavatel/Icpe").InnerText);
        }

        [Fact]
        public void QueryWithoutAnyRecordIsAWarning()
        {
            var result = Call(Module.Sender().DPN.VratPodaniDleRcStr(Rc("1111111111"), Module.User(), out string xml), xml);

            Assert.Equal("VAROVANI", result.SelectSingleNode("Result/CSSZ/AplikacniStatus/Status").InnerText);
        }

        [Fact]
        public void NotificationsAreFetchedAndConfirmed()
        {
            var dpn = Module.Sender().DPN;
            Assert.Equal(0, dpn.PripravPodaniHolStr(SubmissionTests.Podani("PodaniHol", "6601017777"), Module.User(), out _));
            string icpe = "<PozadavekData><Icpe>12345678</Icpe></PozadavekData>";

            var nove = Call(dpn.VratNotifikaceStr(icpe, Module.User(), out string x1), x1);
            var ids = nove.SelectNodes("//IkreDpnVratNotifikaceOdpoved/OdpovedData/Notifikace/NotifikaceId").Cast<XmlNode>().Select(n => n.InnerText).ToList();
            Assert.NotEmpty(ids);
            Call(dpn.PotvrdNotifikaceStr("<PozadavekData><Icpe>12345678</Icpe>" + string.Concat(ids.Select(i => "<NotifikaceId>" + i + "</NotifikaceId>")) + "</PozadavekData>", Module.User(), out string x2), x2);

            var zbyle = Call(dpn.VratNotifikaceStr(icpe, Module.User(), out string x3), x3);
            Assert.Null(zbyle.SelectSingleNode("//Notifikace/NotifikaceId"));
        }

        [Fact]
        public void NotificationsInTheStreamFormReadTheUserOnceForTheModeAndAgainForTheCall()
        {
            var output = new System.IO.MemoryStream();
            int rc = Module.Sender().VratNotifikaceXml(Stream("<PozadavekData><Icpe>12345678</Icpe></PozadavekData>"), Stream(Module.User()), new Host.ManagedIStream(output));

            Assert.Equal(0, rc);
            Assert.Contains("IkreDpnVratNotifikaceOdpoved", System.Text.Encoding.UTF8.GetString(output.ToArray()));
        }

        static Host.ManagedIStream Stream(string text) => new Host.ManagedIStream(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)));

        [Fact]
        public void EmployerIdIsCreatedListedAndInvalidated()
        {
            var dpn = Module.Sender().DPN;
            var created = Call(dpn.VytvorIcpeStr("<PozadavekData><Icpe>7777</Icpe></PozadavekData>", Module.User(), out string x1), x1);
            string icpe = created.SelectSingleNode("//IkreDpnVytvorIcpeOdpoved/OdpovedData/Icpe").InnerText;

            var list = Call(dpn.VratIcpeStr("<PozadavekData/>", Module.User(), out string x2), x2);
            Assert.Equal("A", list.SelectSingleNode("//IcpeInfo[Icpe='" + icpe + "']/Platne").InnerText);
            Call(dpn.ZneplatniIcpeStr("<PozadavekData><Icpe>" + icpe + "</Icpe></PozadavekData>", Module.User(), out string x3), x3);
            var after = Call(dpn.VratIcpeStr("<PozadavekData/>", Module.User(), out string x4), x4);
            Assert.Equal("N", after.SelectSingleNode("//IcpeInfo[Icpe='" + icpe + "']/Platne").InnerText);
        }

        [Fact]
        public void TestCallAnswers()
        {
            var result = Call(Module.Sender().DPN.TestServiceStr("<PozadavekData/>", Module.User(), out string xml), xml);

            Assert.Equal("OK", result.SelectSingleNode("Result/CSSZ/Result/Status").InnerText);
            Assert.NotNull(result.SelectSingleNode("//IkreDpnTestServiceOdpoved/OdpovedData/Cas"));
        }

        [Fact]
        public void NpQueriesFindTheSubmissionsOfThePatient()
        {
            var np = Module.Sender().NP;
            ComStarter.Core.CurrentWarVersion = 5;
            Assert.Equal(0, np.PripravPodaniRpdp1Str(SubmissionTests.Podani("PodaniRpdp1", "8507078888"), Module.User(), out _));

            var podani = Call(np.VratPodaniDleRcStr(Rc("8507078888"), Module.User(), out string x1), x1);
            Assert.Equal("RPDP1", podani.SelectSingleNode("//IkreNpVratPodaniOdpoved/OdpovedData/PodaniNp/TypPodani").InnerText);
            string id = podani.SelectSingleNode("//PodaniNp/IdPodani").InnerText;
            var detail = Call(np.VratDetailPodaniStr("<PozadavekData><IdPodani>" + id + "</IdPodani></PozadavekData>", Module.User(), out string x2), x2);
            Assert.NotNull(detail.SelectSingleNode("//DetailPodaniNp/Data"));
            var neukoncene = Call(np.VratNeukonceneNpDleRcStr(Rc("8507078888"), Module.User(), out string x3), x3);
            Assert.NotNull(neukoncene.SelectSingleNode("//PripadNp"));
        }
    }
}
