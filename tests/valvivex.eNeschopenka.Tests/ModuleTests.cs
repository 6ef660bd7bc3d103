using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using valvivex.eNeschopenka.dto;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>Initialisation, offline validation and the rules the calls rest on.</summary>
    [Collection("module")]
    public class ModuleTests
    {
        [Fact]
        public void InitializeReadsTheHostsDataAndInstallsTheCaCertificates()
        {
            Module.Sender();
            var store = new X509Store("Ca", StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);

            Assert.Equal("127.0.0.1", ComStarter.Core.ServerName);
            Assert.Equal("https://127.0.0.1:18461/eneschopenka/", ComStarter.Core.GetUrl());
            Assert.Equal(2, store.Certificates.Find(X509FindType.FindBySubjectName, "VALVIVEX eNeschopenka test CA", false).Count);
            // the licence date of the initialize XML does not pass: the company server's module stays unused
            Assert.False(ComStarter.Core.InitializeXml.TryGetEneschopenkaEnable(true));
            Assert.Equal("0/5", Module.Sender().InfoModuleVersion());
        }

        [Fact]
        public void LoginTakesTheUsersNumber()
        {
            var sender = Module.Sender();
            sender.Login("7|lekar7");

            Assert.Equal(7, ComStarter.Core.AisUserId);
            Assert.Throws<ArgumentException>(() => sender.Login("lekar"));
            Assert.Equal("Nelze vytvořit zabezpečený kanál.", sender.ErrorCodeToString((int)CsszErrors.SecureChannelFailure));
        }

        [Fact]
        public void LicenceCheckWantsALaterDateAndTheModulesSchema()
        {
            Module.Sender();
            InitializeDocW Doc(string ls, bool schema) => new InitializeDocW(Module.Xml(
                "<i><aisDb><aisType>PCDOKTOR</aisType><deploy><product productCode='{8FE2C676-72E8-4024-9066-710FE32112E8}'><s ls='" + ls + "'/></product></deploy>" +
                (schema ? "<schemas><schema name='eneschopenka'/></schemas>" : "") + "</aisDb></i>").DocumentElement);

            Assert.False(Doc("20191101", true).TryGetEneschopenkaEnable(true));
            Assert.False(Doc("", true).TryGetEneschopenkaEnable(true));
        }

        [Fact]
        public void ValidSubmissionPassesTheSchemas()
        {
            Module.Sender().ValidatePodaniRdpn1Str(SubmissionTests.Podani("PodaniRdpn1"), Module.User(), out string xml);

            Assert.Empty(Module.Xml(xml).SelectNodes("xsdValidation/*"));
        }

        [Fact]
        public void FaultySubmissionIsRefusedByTheSchemas()
        {
            Module.Sender().NP.ValidatePodaniPdpStr(
                "<PozadavekData><PodaniPdp><RodneCislo>80-01</RodneCislo><DatumOd>1.12.2026</DatumOd></PodaniPdp></PozadavekData>", Module.User(), out string xml);
            var items = Module.Xml(xml).SelectNodes("xsdValidation/XsdVerificationItem");

            Assert.Equal(2, items.Count);
            Assert.Contains("RodneCislo", items[0].SelectSingleNode("Message").InnerText);
            Assert.Contains("DatumOd", items[1].SelectSingleNode("Message").InnerText);
        }

        [Fact]
        public void SubmissionOfAnotherFormIsRefusedByTheSchemas()
        {
            Module.Sender().ValidatePodaniHolStr(SubmissionTests.Podani("PodaniRdpn1"), Module.User(), out string xml);

            Assert.Single(Module.Xml(xml).SelectNodes("xsdValidation/XsdVerificationItem"));
        }

        [Fact]
        public void ServerIsChosenByTheUsersServerId()
        {
            Module.Sender();

            Assert.Equal("https://ws.cssz.cz:443/B2B/", new ServerID(1).GetUrl);
            Assert.Equal("https://t-ws.cssz.cz:443/B2B/", new ServerID(-1).GetUrl);
            Assert.Equal(CsszServerType.TESTOVACI_ULOZISTE_BIS, new ServerID(-2).ID);
            // the company server's relay is the one the initialize XML names
            Assert.Equal("https://127.0.0.1:18461/eneschopenka/", new ServerID(3).GetUrl);
            Assert.Equal(CsszServerType.TESTOVACI_VIA_CGMSERVER, new ServerID(-3).ID);
            Assert.Equal(11003, Assert.Throws<CsszException>(() => new ServerID(4)).ErrorCode);
        }

        [Fact]
        public void ErrorCodesHaveTheirTexts()
        {
            Assert.Equal("Vypršel časový limit komunikace.", CsszException.CodeToDescription(CsszErrors.Timeout));
            Assert.Contains("(Text výjimky: down).", CsszException.CodeToDescription((int)CsszErrors.ConnectFailure, true, new Exception("down")));
            Assert.Equal("Neznámé číslo chyby.", CsszException.CodeToDescription(99999));
            Assert.Equal((int)CsszErrors.AppErrorBadFormatUserXml, new CsszException(CsszErrors.AppErrorBadFormatUserXml, "x").ErrorCode);
        }

        [Fact]
        public void UserXmlWithoutServerIdIsRefused()
        {
            int rc = Module.Sender().DPN.TestServiceStr("<PozadavekData/>", Module.User().Replace("<ServerID>-3</ServerID>", ""), out string xml);

            Assert.Equal((int)CsszErrors.AppErrorBadFormatUserXml, rc);
        }

        [Fact]
        public void AnswerIsReadIntoTheResult()
        {
            var answer = Module.Xml(
                "<Result><Output><RawData><IkreDpnPripravPodaniHolOdpoved><OdpovedHlavicka><OdpovedInfo><Status><VysledekKod>OK</VysledekKod></Status>" +
                "<PozadavekId>P1</PozadavekId><OdpovedId>O1</OdpovedId></OdpovedInfo><JednotneEvidencniCislo>J1</JednotneEvidencniCislo></OdpovedHlavicka>" +
                "<AplikacniStatus><VysledekKod>CHYBA</VysledekKod><VysledekDetail><ChybaSubKod>E7</ChybaSubKod><Popis>špatně</Popis></VysledekDetail></AplikacniStatus>" +
                "</IkreDpnPripravPodaniHolOdpoved></RawData></Output></Result>");
            var result = new epnResult();
            result.LoadResult(answer);

            Assert.Equal(CsszResponseStatus.OK, result.Status);
            Assert.Equal(CsszResponseStatus.CHYBA, result.AplikacniStatus);
            Assert.Equal("E7", result.AplikacniKod);
            Assert.Equal("špatně", result.AplikacniPopis);
            Assert.Equal("J1", result.JednotneEvidencniCislo);
            Assert.Equal("P1", result.PozadavekId);
        }

        [Fact]
        public void EnvelopeCarriesTheHeaderAndTheDataInTheInterfacesNamespaces()
        {
            int rc = Module.Sender().DPN.VratPodaniDleRcStr("<PozadavekData><RodneCislo>1111111111</RodneCislo><Strankovani><Od>x</Od></Strankovani></PozadavekData>", Module.User(), out string xml);
            var doc = Module.Xml(xml);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("urn", "urn:cz:isvs:cssz:schemas:IkreDpnVratPodani:v1");
            ns.AddNamespace("urn1", "urn:cz:isvs:cssz:schemas:IkreDpnMessages:v1");
            ns.AddNamespace("urn2", "urn:cz:isvs:cssz:schemas:IkrMessageTypes:v1");
            var root = doc.SelectSingleNode("//CsszMessageFactory//urn:IkreDpnVratPodaniDleRc", ns);

            Assert.Equal(0, rc);
            Assert.Equal("IkreDpnVratPodaniDleRc", root.SelectSingleNode("urn1:PozadavekHlavicka/urn1:KodSluzby", ns).InnerText);
            Assert.Equal("12345678", root.SelectSingleNode("urn1:PozadavekHlavicka/urn1:KlientInfo/urn2:KlientId", ns).InnerText);
            Assert.Equal("x", root.SelectSingleNode("urn:PozadavekData/urn:Strankovani/urn2:Od", ns).InnerText);
            Assert.Matches(@"^\d+\.\d+\.\d+$", root.Attributes["verzeSluzby"].Value);
        }
    }
}
