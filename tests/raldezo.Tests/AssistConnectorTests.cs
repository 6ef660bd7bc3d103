using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using dialogtools;
using raldezo.VelsaTo;
using Xunit;

namespace raldezo.Tests
{
    /// <summary>
    /// The assist connector (ValvivexAssitConnectorAsync): the host's calls queue to its worker thread, which drives the
    /// engine; custom-function results come back as engine events and are popped by cookie. COM creates the engine by
    /// CLSID, which Mono cannot, so its stand-in (stubs/DpConnector) is handed in where the connector creates it.
    /// </summary>
    public class AssistConnectorTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "assist-" + Guid.NewGuid().ToString("N"));
        readonly List<DpConnector> engines = new List<DpConnector>();

        public AssistConnectorTests()
        {
            foreach (var d in new[] { "bin", "fix", "var", "local" })
                Directory.CreateDirectory(Path.Combine(dir, d));
            File.WriteAllText(Path.Combine(dir, "bin", "dp.dll"), "");
            ValvivexAssitConnector.CreateDpConnector = () =>
            {
                var engine = (DpConnector)DpConnector.Create();
                lock (engines) engines.Add(engine);
                return engine;
            };
        }

        public void Dispose()
        {
            ValvivexAssitConnector.CreateDpConnector = null;
            Directory.Delete(dir, true);
        }

        public class Listener
        {
            public readonly List<string> Events = new List<string>();
            public void DpJson(string json) { lock (Events) Events.Add(json); }
        }

        static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException();
                Thread.Sleep(50);
            }
        }

        static int Pop(ValvivexAssitConnectorAsync assist, string cookie, out string json)
        {
            int callResult = 0;
            string result = null;
            WaitFor(() => assist.PopAsyncResult(cookie, out callResult, out result) == (int)PopStatus.psFinished);
            json = result;
            return callResult;
        }

        string Path2(string d) => Path.Combine(dir, d);

        [Fact]
        public void CallsQueueToTheEngineAndTheirResultsComeBackByCookie()
        {
            string dbId;
            using (var client = Server.Session(Server.InitXml("cache://assist/engine")))
                dbId = client.AisDbId;
            var assist = new ValvivexAssitConnectorAsync();
            try
            {
                var listener = new Listener();
                assist.EventListenerRegister(listener);
                assist.InitSetDbPath(Path2("bin"), Path2("fix"), Path2("var"), Path2("local"), "dp.dll", 3);
                assist.InitSetHostinformation("product", "PCDOKTOR");
                // the connector's state ids are its own; the worker maps them to the engine's
                int state = assist.StateBeginObjectState("patient", "42", "open", 7);
                assist.StateSetObjectProperty(state, "surname", "Nová");
                assist.StateSetParentObject(state, "practice", "P1");
                assist.StateCommitObjectState(state);
                assist.BuildListBegin("dg");
                assist.BuildListAddItem("dg", "J06.9");
                assist.InitDone();

                Assert.Equal(0, assist.StateCallCustomfunctionAsync("bubblemanager", "addBubble", "{\"id\":\"b1\"}", out var cookie));
                Assert.Equal(0, Pop(assist, cookie, out var json));
                Assert.Contains("\"b1\"", json);
                // popped once: the cookie is gone
                Assert.Equal((int)PopStatus.psAborted, assist.PopAsyncResult(cookie, out _, out _));
                WaitFor(() => { lock (listener.Events) return listener.Events.Exists(e => e.Contains("\"asynccookie\":" + cookie)); });

                DpConnector engine;
                lock (engines) engine = engines[0];
                Assert.Equal("PCDOKTOR", engine.HostInformation["product"]);
                var committed = Assert.Single(engine.CommittedStates);
                Assert.Equal("Nová", (string)committed["properties"]["surname"]);
                Assert.Equal("P1", (string)committed["parent"]["id"]);
                Assert.Equal("[\"J06.9\"]", engine.BuildGet("dg"));

                // the engine fails the call (parameters that are no JSON): the connector's result -999
                assist.StateCallCustomfunctionAsync("bubblemanager", "addBubble", "{id", out var failing);
                Assert.Equal(-999, Pop(assist, failing, out json));
                Assert.Equal("null", json);
                // the call's event carries the error: its code and message come back
                assist.StateCallCustomfunctionAsync("nowhere", "f", "{}", out var unknown);
                Assert.Equal(1, Pop(assist, unknown, out json));
                Assert.Contains("unknown plugin nowhere", json);
                // a message with a backslash reaches the listeners as valid JSON
                assist.StateCallCustomfunctionAsync("bubblemanager", "showBubble", "{\"id\":\"C:\\\\data\"}", out var path);
                string raised = null;
                WaitFor(() => { lock (listener.Events) return (raised = listener.Events.Find(e => e.Contains("\"asynccookie\":" + path + ","))) != null; });
                Assert.Equal("unknown bubble C:\\data", (string)Newtonsoft.Json.Linq.JObject.Parse(raised)["errorMessage"]);

                // the bubble manager: added, shown, closed once its second has run out
                Assert.Equal(0, assist.ShowBubble("b2", 1, "Pacient", "info", "text", null));
                WaitFor(() => engine.ClosedBubbles.Contains("b2"));

                // a patient scan that the assist asks for: the server's rows go back to the engine
                var init = new XmlDocument();
                init.LoadXml("<InitializeDoc><AisDbid>" + dbId + "</AisDbid><ServerName>127.0.0.1</ServerName><ServerPort>" + Server.Port + "</ServerPort></InitializeDoc>");
                assist.Initialize(init.DocumentElement);
                assist.DpJson("{\"name\":\"scanpatient\",\"state\":\"open\",\"actionid\":\"a-17\","
                    + "\"properties\":{\"patientid\":[\"7001011234\"],\"sql\":\"SELECT * FROM Vysetreni WHERE 1=1\"}}");
                WaitFor(() => { lock (engine.ScanResults) return engine.ScanResults.ContainsKey("a-17"); });
                Assert.Equal("7001011234", engine.ScanResults["a-17"].Key);
                Assert.Contains("J06.9", engine.ScanResults["a-17"].Value);
            }
            finally
            {
                assist.InitHostShutdown();
                assist.Dispose();
            }
        }

        [Fact]
        public void WithoutTheEngineLibraryNoCallReachesTheEngine()
        {
            var assist = new ValvivexAssitConnectorAsync();
            assist.InitSetDbPath(Path2("bin"), Path2("fix"), Path2("var"), Path2("local"), "missing.dll", 3);
            assist.InitSetHostinformation("product", "PCDOKTOR");
            assist.InitDone();
            assist.InitHostShutdown();
            assist.Dispose();
            DpConnector engine;
            lock (engines) engine = Assert.Single(engines);
            Assert.Null(engine.DbPath);
            Assert.Empty(engine.HostInformation);
            Assert.False(engine.Initialized);
        }
    }
}
