using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using Newtonsoft.Json.Linq;
using valvivex.Tools;
using Xunit;

namespace valvivex.interaction.Tests
{
    public class ServiceTests
    {
        class Notifications : IObserver<string>
        {
            public readonly List<string> Received = new List<string>();
            public readonly ManualResetEventSlim Got = new ManualResetEventSlim();
            public void OnNext(string value) { lock (Received) Received.Add(value); Got.Set(); }
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        [Fact]
        public void TestService_asks_the_server_and_PingService_answers_its_status()
        {
            var module = Server.Module();
            int status = module.TestServiceStr("<Test>" + Server.Drugs("0012345", "0098765") + "</Test>", out string output);

            Assert.Equal(200, status);
            var xml = new XmlDocument();
            xml.LoadXml(output);
            Assert.Equal("2", xml.SelectSingleNode("/Result/drugCount").InnerText);
            Assert.Equal(200, module.PingServiceStr("<Ping />"));
        }

        [Fact]
        public void The_asynchronous_job_is_announced_by_the_monitor_and_picked_up_once()
        {
            var module = Server.Module();
            var observer = new Notifications();
            using (((IObservable<string>)module.MonitorSemaphoreStarted()).Subscribe(observer))
            {
                string id = module.HighestInteractionAsyncStr("<HighestInteraction>" + Server.Drugs("0012345", "0098765")
                    + "<HighestInteractionId>job-42</HighestInteractionId></HighestInteraction>");
                Assert.Equal("job-42", id);

                Assert.True(observer.Got.Wait(TimeSpan.FromSeconds(20)));
                var announced = new XmlDocument();
                lock (observer.Received) announced.LoadXml(observer.Received[0]);
                Assert.Equal("job-42", announced.SelectSingleNode("/Results/Result/highestInteractionId").InnerText);

                var picked = new XmlDocument();
                picked.LoadXml(module.PickUpSemaforStr("job-42"));
                Assert.Equal("2", picked.SelectSingleNode("/Result/drugCount").InnerText);

                Assert.Contains("Nejsou žádné zprávy", module.PickUpSemaforStr("job-42"));
            }
        }

        [Fact]
        public void JsonTool_turns_the_servers_json_into_xml_under_the_root_and_back()
        {
            var json = JObject.Parse("{\"drugCount\":2,\"highestInteraction\":{\"severity\":3,\"drugs\":[\"a\",\"b\"]}}");
            string xml = JsonTool.JsonToXmlStr(json, "Result");
            Assert.Equal("<Result><drugCount>2</drugCount><highestInteraction><severity>3</severity><drugs>a</drugs><drugs>b</drugs></highestInteraction></Result>", xml);

            var back = JsonTool.XmlToJson(xml);
            Assert.Equal("3", (string)back.SelectToken("Result.highestInteraction.severity"));
        }
    }
}
