using System.IO;
using System.Text;
using System.Xml;
using Host;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>Preparing and sending the submissions: built, signed, relayed by the company server to the authority, answer written.</summary>
    [Collection("module")]
    public class SubmissionTests
    {
        public static string Podani(string element, string rc = "8001011234", string extra = "") =>
            "<PozadavekData><" + element + "><RodneCislo>" + rc + "</RodneCislo><Icpe>12345678</Icpe><DatumVzniku>2026-12-14</DatumVzniku>" +
            "<Diagnoza>J06.9</Diagnoza>" + extra + "</" + element + "></PozadavekData>";

        [Theory]
        [InlineData("PripravPodaniRdpn1Str", "PodaniRdpn1")]
        [InlineData("PripravPodaniRdpn3Str", "PodaniRdpn3")]
        [InlineData("PripravPodaniPtdpnStr", "PodaniPtdpn")]
        [InlineData("PripravPodaniHolStr", "PodaniHol")]
        [InlineData("PripravPodaniZolusuStr", "PodaniZolusu")]
        [InlineData("PripravPodaniZolusouStr", "PodaniZolusou")]
        [InlineData("PripravPodaniZpnpusStr", "PodaniZpnpus")]
        [InlineData("PripravPodaniZuspvyStr", "PodaniZuspvy")]
        public void DpnSubmissionIsSignedSentAndAnswered(string method, string element)
        {
            var sender = Module.Sender();
            int before = Module.Cssz.AcceptedCount;
            var args = new object[] { Podani(element), Module.User(), null };
            int rc = (int)typeof(eNeschopenkaSender).GetMethod(method).Invoke(sender, args);
            Assert.True(rc == 0, (string)args[2]);
            var result = Module.Xml((string)args[2]);

            Assert.Equal("OK", result.SelectSingleNode("Result/CSSZ/AplikacniStatus/Status").InnerText);
            Assert.StartsWith("JEC", result.SelectSingleNode("//JednotneEvidecniCislo").InnerText);
            // the envelope went out with the XAdES signature of the user's certificate
            Assert.NotNull(result.SelectSingleNode("//*[local-name()='Signature']/*[local-name()='Object']//*[local-name()='SignedProperties']"));
            Assert.Equal(before + 1, Module.Cssz.AcceptedCount);
        }

        [Theory]
        [InlineData("PripravPodaniHolStr", "PodaniHolNp")]
        [InlineData("PripravPodaniPdpStr", "PodaniPdp")]
        [InlineData("PripravPodaniPhdzdStr", "PodaniPhdzd")]
        [InlineData("PripravPodaniPtNpStr", "PodaniPTNP")]
        [InlineData("PripravPodaniRpdp1Str", "PodaniRpdp1")]
        [InlineData("PripravPodaniRpdp2Str", "PodaniRpdp2")]
        [InlineData("PripravPodaniRpop1Str", "PodaniRpop1")]
        [InlineData("PripravPodaniRpop2Str", "PodaniRpop2")]
        public void NpSubmissionIsSignedSentAndAnswered(string method, string element)
        {
            var np = Module.Sender().NP;
            // Behind the licence check: the company server's module version, which KeepAlive would give, is set directly.
            ComStarter.Core.CurrentWarVersion = 5;
            int before = Module.Cssz.AcceptedCount;
            var args = new object[] { Podani(element), Module.User(), null };
            int rc = (int)typeof(NemocenskePojisteni.NPStarter).GetMethod(method, new[] { typeof(string), typeof(string), typeof(string).MakeByRefType() }).Invoke(np, args);

            Assert.True(rc == 0, (string)args[2]);
            Assert.StartsWith("JEC", Module.Xml((string)args[2]).SelectSingleNode("//JednotneEvidecniCislo").InnerText);
            Assert.Equal(before + 1, Module.Cssz.AcceptedCount);
        }

        [Fact]
        public void NpSubmissionNeedsTheCompanyServersModuleVersion()
        {
            var np = Module.Sender().NP;
            ComStarter.Core.CurrentWarVersion = 4;
            int before = Module.Cssz.AcceptedCount;
            try
            {
                int rc = np.PripravPodaniPdpStr(Podani("PodaniPdp"), Module.User(), out string xml);
                Assert.Equal((int)CsszErrors.VALVIVEXServerOldVersion, rc);
                Assert.Equal(before, Module.Cssz.AcceptedCount);
            }
            finally { ComStarter.Core.CurrentWarVersion = 5; }
        }

        [Fact]
        public void XmlFormTakesTheHostsStreams()
        {
            var sender = Module.Sender();
            var output = new MemoryStream();
            int rc = sender.PripravPodaniHolXml(Stream(Podani("PodaniHol")), Stream(Module.User()), new ManagedIStream(output));

            Assert.Equal(0, rc);
            Assert.Contains("JednotneEvidecniCislo>JEC", Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void UnsignedSubmissionIsRefusedWithTheProtocolError()
        {
            int rc = Module.Sender().PripravPodaniRdpn1Str(Podani("PodaniRdpn1"), Module.User(signRequired: false), out string xml);

            Assert.Equal((int)CsszErrors.ProtocolError, rc);
            Assert.Contains("není elektronicky podepsáno", xml);
        }

        [Fact]
        public void AnswerWithApplicationErrorIsReported()
        {
            // the authority refuses a submission for an employer ID it has invalidated
            var sender = Module.Sender();
            Assert.Equal(0, sender.DPN.VytvorIcpeStr("<PozadavekData><Icpe>5555</Icpe></PozadavekData>", Module.User(), out string created));
            string icpe = Module.Xml(created).SelectSingleNode("//OdpovedData/Icpe").InnerText;
            Assert.Equal(0, sender.DPN.ZneplatniIcpeStr("<PozadavekData><Icpe>" + icpe + "</Icpe></PozadavekData>", Module.User(), out _));

            int rc = sender.PripravPodaniRdpn1Str(Podani("PodaniRdpn1").Replace("<Icpe>12345678</Icpe>", "<Icpe>" + icpe + "</Icpe>"), Module.User(), out string xml);
            var result = Module.Xml(xml);

            Assert.Equal("CHYBA", result.SelectSingleNode("//AplikacniStatus/Status").InnerText);
            Assert.Contains(icpe, xml);
        }

        [Fact]
        public void SubmissionWithoutTheSigningCertificateIsNotSent()
        {
            var sender = Module.Sender();
            int before = Module.Cssz.AcceptedCount;
            string user = Module.User().Replace("<OsobniCertifikat><Hash>" + Module.SigningThumbprint, "<OsobniCertifikat><Hash>00112233445566778899AABBCCDDEEFF00112233");
            int rc = sender.PripravPodaniZpnpusStr(Podani("PodaniZpnpus"), user, out string xml);

            Assert.Equal(10011, rc);
            Assert.Equal(before, Module.Cssz.AcceptedCount);
        }

        static ManagedIStream Stream(string text) => new ManagedIStream(new MemoryStream(Encoding.UTF8.GetBytes(text)));
    }
}
