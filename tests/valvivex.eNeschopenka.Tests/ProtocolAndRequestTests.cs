using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using valvivex.eNeschopenka.dto;
using valvivex.eNeschopenka.Services.SoapServiceClients;
using valvivex.eNeschopenka.UI.Forms;
using valvivex.eNeschopenka.UI.Tools.Xml;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    [Collection("module")]
    public class ProtocolAndRequestTests
    {
        [Fact]
        public void ProtocolKeepsTheBirthNumberBesideABirthDate()
        {
            Module.Sender();
            const string rc = "7606061234";
            OverviewGridTests.BehindTheLicenceCheck(() =>
            {
                using (var ws = new WsServices())
                {
                    int id = ws.ZalozProtokol(CsszFunctionID.IkreDpnPripravPodaniRdpn1, ConsumerManager.AllocationSoap(CsszFunctionID.IkreDpnPripravPodaniRdpn1),
                        Module.Xml("<Envelope><Body><PodaniRdpn1><KlientId>12345678</KlientId><CisloRozhodnuti>E7606061</CisloRozhodnuti>" +
                        "<RodneCislo>" + rc + "</RodneCislo><DatumNarozeni>1976-06-06</DatumNarozeni></PodaniRdpn1></Body></Envelope>"), true, false);
                    // blocked, so the queue leaves it
                    ws.ZablokujPodani(ComStarter.Core.GetUrl(), id);
                    Assert.Equal(1, ws.DejSeznamAsObject(new WsFilter { UriValvivexServer = ComStarter.Core.GetUrl(), Rc = rc }).Count());
                }
            });
        }

        [Fact]
        public void FilterKeepsTheHostsPeriodOnLoad()
        {
            Module.Sender();
            using (var filtr = new CtnSeznamFiltr())
            {
                filtr.NastavFiltr(Module.Xml("<filtr><datumod>2026-11-01</datumod><datumdo>2026-11-20</datumdo></filtr>"));
                filtr.CreateControl();

                Assert.Equal(new DateTime(2026, 11, 1), Screens.Field<DateTimePicker>(filtr, "teDatumOd").Value);
                Assert.Equal(new DateTime(2026, 11, 20), Screens.Field<DateTimePicker>(filtr, "teDatumDo").Value);
            }
        }

        [Fact]
        public void DetailShowsAPrefixedEnvelope()
        {
            var envelope = Module.Xml("<soapenv:Envelope xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\"><soapenv:Body/></soapenv:Envelope>");
            var text = (string)typeof(XmlHelper).GetMethod("FormatXML", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { envelope.DocumentElement });

            Assert.Equal(envelope.DocumentElement.OuterXml, Module.Xml(text).DocumentElement.OuterXml);
        }

        [Fact]
        public void RequestDescriptionWithABraceIsSentAsWritten()
        {
            Module.Sender();
            Assert.EndsWith("_" + ComStarter.Core.ThisVersion, new PozadavekInfoElem().Popis);
            var info = new PozadavekInfoElem { Popis = "Ordinace {Praha 1}" }.ToXElement("1.17.0");

            Assert.Equal("Ordinace {Praha 1}", info.Element(XName.Get("Popis", "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1")).Value);
        }
    }
}
