using System;
using System.Text;
using System.Xml;
using Newtonsoft.Json.Linq;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class LinkTests
    {
        const string Input = "<LinkInteraction>"
            + "<Medicament code=\"0012345\" atc=\"N02BE01\" atcname=\"Paracetamol\" prescribed=\"1\">Lék A</Medicament>"
            + "<Medicament code=\"0098765\" permanent=\"true\">Lék B</Medicament>"
            + "<StateCodes>SK</StateCodes><AllowLio>1</AllowLio></LinkInteraction>";

        static XmlDocument Load(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        static string Value(XmlDocument storage, string key) => storage.SelectSingleNode("/Root/localStorage/add[key='" + key + "']/value")?.InnerText;

        [Fact]
        public void LinkInteractionStr_gives_the_page_link_and_the_drugs_for_its_localStorage()
        {
            string link = Server.Module().LinkInteractionStr(Input, out string storageXml);

            Assert.Equal("https://127.0.0.1:18442/di/", link);
            var storage = Load(storageXml);
            Assert.Equal(link, storage.SelectSingleNode("/Root/uri").InnerText);
            var drugs = JArray.Parse(Value(storage, "drugs"));
            Assert.Equal(2, drugs.Count);
            Assert.Equal("0012345", (string)drugs[0]["code"]);
            Assert.Equal("Paracetamol", (string)drugs[0]["atcName"]);
            Assert.True((bool)drugs[0]["presc"]);
            Assert.False((bool)drugs[1]["presc"]);
            Assert.True((bool)drugs[1]["permanent"]);
            Assert.Equal("sk", Value(storage, "stateDrugCode"));
            Assert.Equal("True", Value(storage, "allowLio"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("s")]
        public void A_StateCodes_shorter_than_two_letters_still_gives_the_link_and_its_drugs(string state)
        {
            string link = Server.Module().LinkInteractionStr(Input.Replace(">SK<", ">" + state + "<"), out string storageXml);

            Assert.Equal("https://127.0.0.1:18442/di/", link);
            Assert.Equal(2, JArray.Parse(Value(Load(storageXml), "drugs")).Count);
            Assert.Equal(state, Value(Load(storageXml), "stateDrugCode") ?? "");
        }

        [Fact]
        public void LinkInteractionBase64Str_wraps_the_same_localStorage_in_Base64()
        {
            Server.Module().LinkInteractionStr(Input, out string plain);
            Server.Module().LinkInteractionBase64Str(Input, out string wrapped);

            var root = Load(wrapped).DocumentElement;
            Assert.Equal("localStorage", root.Name);
            Assert.Equal(plain, Encoding.UTF8.GetString(Convert.FromBase64String(root.InnerText)));
        }

        [Fact]
        public void OneToMany_links_the_one_to_many_page_for_one_drug_plain_and_Base64()
        {
            const string input = "<OneToMany><SuklCode>0012345</SuklCode><StateCodes>cs</StateCodes><AllowLio>true</AllowLio></OneToMany>";
            string link = Server.Module().OneToManyStr(input, out string storageXml);

            Assert.Equal("https://127.0.0.1:18442/di/one-to-many-interactions", link);
            var storage = Load(storageXml);
            Assert.Equal("0012345", Value(storage, "oneToManySuklCode"));
            Assert.Equal("cs", Value(storage, "stateDrugCode"));
            Assert.Equal("True", Value(storage, "allowLio"));

            Assert.Equal(link, Server.Module().OneToManyBase64Str(input, out string wrapped));
            Assert.Equal(storage.OuterXml, Load(Encoding.UTF8.GetString(Convert.FromBase64String(Load(wrapped).DocumentElement.InnerText))).OuterXml);
        }
    }
}
