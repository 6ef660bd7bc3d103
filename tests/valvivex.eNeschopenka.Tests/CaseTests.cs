using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>Composing a case from the authority's answers (with the progress form), taking over and returning a case.</summary>
    [Collection("module")]
    public class CaseTests
    {
        static string CisloRozhodnuti(string rc)
        {
            var dpn = Module.Sender().DPN;
            Assert.Equal(0, dpn.PripravPodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1", rc), Module.User(), out _));
            Assert.Equal(0, dpn.VratPodaniDleRcStr("<PozadavekData><RodneCislo>" + rc + "</RodneCislo></PozadavekData>", Module.User(), out string xml));
            return Module.Xml(xml).SelectSingleNode("//PodaniDpn/CisloRozhodnuti").InnerText;
        }

        [Fact]
        public void CaseIsComposed()
        {
            string cislo = CisloRozhodnuti("6812124444");
            int rc = Module.Sender().VALVIVEX.SestavPripadStr(cislo, "12345678", Module.User(), out string xml);

            Assert.True(rc == 0, xml);
            Assert.Contains(cislo, xml);
        }

        [Fact]
        public void CaseIsTakenOverAndReturned()
        {
            string cislo = CisloRozhodnuti("6903035555");
            int before = Module.Cssz.AcceptedCount;
            int rc = Module.Sender().VALVIVEX.PrevezmiVratPripad(
                "<PozadavekData><PodaniHol><RodneCislo>6903035555</RodneCislo><Icpe>12345678</Icpe><CisloRozhodnuti>" + cislo + "</CisloRozhodnuti>" +
                "<PrevzetiDoPece><DatumOd>2026-12-15</DatumOd></PrevzetiDoPece><ZmenaHospitalizace><DatumOd>2026-12-16</DatumOd></ZmenaHospitalizace></PodaniHol></PozadavekData>",
                Module.User(), out string xml);
            var result = Module.Xml(xml);

            Assert.True(rc == 0, xml);
            // the take-over and the change of hospitalisation went out as two submissions, then the case came back
            Assert.Equal(before + 2, Module.Cssz.AcceptedCount);
            Assert.Equal("3", result.SelectSingleNode("Result/VALVIVEX/IdProtokolu").InnerText);
            Assert.Equal(cislo, result.SelectSingleNode("//DetailPripaduDpn/CisloRozhodnuti").InnerText);
        }

        [Fact]
        public void TakeOverFromTheSecondStepSendsTheHospitalisationChange()
        {
            string cislo = CisloRozhodnuti("6904046666");
            int before = Module.Cssz.AcceptedCount;
            int rc = Module.Sender().VALVIVEX.PrevezmiVratPripad(
                "<PozadavekData><Sekvence>2</Sekvence><PodaniHol><RodneCislo>6904046666</RodneCislo><Icpe>12345678</Icpe><CisloRozhodnuti>" + cislo + "</CisloRozhodnuti>" +
                "<PrevzetiDoPece><DatumOd>2026-12-15</DatumOd></PrevzetiDoPece><ZmenaHospitalizace><DatumOd>2026-12-16</DatumOd></ZmenaHospitalizace></PodaniHol></PozadavekData>",
                Module.User(), out string xml);

            Assert.True(rc == 0, xml);
            Assert.Equal(before + 1, Module.Cssz.AcceptedCount);
        }
    }
}
