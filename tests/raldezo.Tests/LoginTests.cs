using System;
using System.IO;
using System.Text;
using System.Xml;
using Dialog;
using Xunit;

namespace raldezo.Tests
{
    /// <summary> The older login (ComValvivexLogin) without a record-database connection: DirectProxy to the local gateway. </summary>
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
    }
}
