using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Xml;
using Dialog;
using Xunit;

namespace raldezo.Tests
{
    /// <summary>
    /// The older login (ComValvivexLogin) without a record-database connection: DirectProxy to the local gateway. Its other
    /// calls need that connection (the M-server tunnel, followed through the code); what they run after it, with the
    /// login client that HttpProxyFactory gives without one, is tested here too.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void AisGetInfoByUrlGoesThroughTheLocalGatewayAndWritesTheLoginXml()
        {
            string dbId;
            using (var client = Server.Session(Server.InitXml("cache://login/A")))
                dbId = client.AisDbId;
            // the gateway where DirectProxy posts (127.0.0.1:12385, the port the code names), passing on to the in-process server
            var gateway = new LoopbackServers.LocalGatewayService { AppServerPort = Server.Port };
            gateway.Start(12385);
            try
            {
                var login = new ComValvivexLogin();
                var known = new MemoryStream();
                Assert.Equal("True", login.AisGetInfoByUrl("PCDOKTOR", "cache://login/A", new UnmanagedStreamWrapper(known)));
                var doc = new XmlDocument();
                doc.LoadXml(Encoding.UTF8.GetString(known.ToArray()).TrimStart('\ufeff'));
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("c", "http://cz.valvivex.com/");
                Assert.Equal("true", doc.SelectSingleNode("//c:AisGetInfoByUrlResult", ns)?.InnerText);
                Assert.Equal(dbId, Guid.Parse(doc.SelectSingleNode("//c:AisDbId", ns).InnerText).ToString("N"));
                Assert.Equal(dbId, doc.SelectSingleNode("//c:AisManifest/aisDb/dbid", ns)?.InnerText);

                // a database the server does not know: False, and the answer says so
                var unknown = new MemoryStream();
                Assert.Equal("False", login.AisGetInfoByUrl("PCDOKTOR", "cache://login/none", new UnmanagedStreamWrapper(unknown)));
                Assert.Contains("false", Encoding.UTF8.GetString(unknown.ToArray()));
            }
            finally
            {
                gateway.Stop();
            }
        }

        const string Jana = "5d0c8a0e-2b7f-4c1e-9a44-0f6d3b1c2a01", Petr = "9b3e1f52-6c0d-4a7b-8e15-2d4f6a7b8c02";

        [Fact]
        public void UserListLookupAndLoginAskTheServerThroughTheGateway()
        {
            // a session first, as the host has one: the server is up and warm for the client's short time-outs
            Server.Session(Server.InitXml("cache://login/list")).Dispose();
            var gateway = new LoopbackServers.LocalGatewayService { AppServerPort = Server.Port };
            gateway.Start(12385);
            try
            {
                // the COM calls refuse without the record-database connection
                Assert.Throws<ArgumentException>(() => new ComValvivexLogin().Lookup("s1", Jana, new UnmanagedStreamWrapper(new MemoryStream())));
                var client = new LoginClient(HttpProxyFactory.Create("PCDOKTOR", null));

                // the user list (what ListForm shows and hands back): typing searches the server a second after the
                // last key; the chosen user comes back with the list
                var lines = new System.Collections.Concurrent.BlockingCollection<string[]>();
                var model = new ListFormModel(client, s => { }, s => { }, lines.Add);
                foreach (var c in "nov")
                    model.CharacterKeyPressed(c);
                string[] shown;
                Assert.True(lines.TryTake(out shown, TimeSpan.FromSeconds(30)));
                Assert.Equal(new[] { "Jana Nováková jana.novakova@ordinace.example", "Petr Novotný petr.novotny@ordinace.example" }, shown);
                model.SelectItem(1);
                var chosen = model.GetSelectedAuthId();
                Assert.Equal(Petr, chosen.Guid.ToString());
                var listed = new MemoryStream();
                Messages.ListResponse.WriteResponse(model.ListResponse, listed, chosen);
                var doc = new XmlDocument();
                doc.LoadXml(Encoding.UTF8.GetString(listed.ToArray()).TrimStart('\ufeff'));
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("c", "http://cz.valvivex.com/");
                Assert.Equal("Petr Novotný", doc.SelectSingleNode("/response/result/c:AuthInfo/c:FullName", ns).InnerText);
                Assert.Equal(new[] { "Jana Nováková", "Petr Novotný" },
                    doc.SelectNodes("//c:AuthInfos/c:AuthInfo/c:FullName", ns).Cast<XmlNode>().Select(n => n.InnerText).ToArray());

                var found = new MemoryStream();
                Assert.Equal("true", ValvivexLogin.Lookup("s1", Jana, found, client));
                Assert.Contains("isSuccesful=\"true\"", Encoding.UTF8.GetString(found.ToArray()));
                Assert.Equal("", ValvivexLogin.Lookup("s1", Guid.NewGuid().ToString(), new MemoryStream(), client));

                // a login: the password goes encrypted for the server's certificate; the directory keeps no passwords
                var login = new MemoryStream();
                Assert.Equal("", ValvivexLogin.Login("jana", "heslo", login, client));
                Assert.Contains("isValid=\"false\"", Encoding.UTF8.GetString(login.ToArray()));
            }
            finally
            {
                gateway.Stop();
            }
        }
    }
}
