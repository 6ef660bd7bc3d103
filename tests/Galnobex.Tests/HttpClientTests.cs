using System;
using System.IO;
using System.Threading;
using valvivex.HttpService;
using valvivex.HttpServiceHelpers;
using valvivex.HttpServiceInterface;
using Xunit;

namespace Galnobex.Tests
{
    [Collection("Galnobex")]
    public class HttpClientTests
    {
        static HttpClientSender Sender(string path, string credentials)
        {
            return new HttpClientSender("https://127.0.0.1:" + Fixture.InteractionPort + path, new CancellationTokenSource(), true)
            {
                AuthorizationType = AuthorizationType.BASIC,
                Authorization = credentials,
                Accept = "application/json",
                ContentType = "application/json",
            };
        }

        [Fact]
        public void HttpClientSender_posts_over_https_accepting_a_VALVIVEX_certificate_and_raises_its_events()
        {
            using (var sender = Sender("/di/api/highestInteraction", "ais_client:PASSWORD_PLACEHOLDER"))
            {
                bool before = false, after = false;
                sender.OnBeforeSend += (s, e) => before = e.Request.Uri.AbsolutePath == "/di/api/highestInteraction";
                sender.OnAfterSend += (s, e) => after = (int)e.HttpResponse.StatusCode == 200;
                sender.HttpMethod = HttpMethod.POST;
                sender.Body = "[\"0012345\",\"0098765\"]";

                sender.SendAsync();

                Assert.True(sender.Success);
                Assert.Equal(200, sender.StatusCode);
                Assert.Contains("\"drugCount\":2", sender.ResponseContent.StreamToString());
                Assert.True(before);
                Assert.True(after);
            }
        }

        [Fact]
        public void HttpClientSender_reports_a_refused_call_without_success()
        {
            using (var sender = Sender("/di/", "ais_client:wrong"))
            {
                sender.HttpMethod = HttpMethod.GET;
                sender.SendAsync();

                Assert.False(sender.Success);
                Assert.Equal(401, sender.StatusCode);
                Assert.Contains("Unauthorized", sender.ResponseContent.StreamToString());
            }
        }

        [Fact]
        public void HttpClientSender_sends_the_body_as_utf8_and_leaves_its_timed_response_readable()
        {
            using (var sender = Sender("/di/api/highestInteraction", "ais_client:PASSWORD_PLACEHOLDER"))
            {
                sender.HttpMethod = HttpMethod.POST;
                sender.Body = "[\"0012345\",\"čípky\"]";

                sender.SendAsync();

                Assert.Contains("\"čípky\"", new StreamReader(sender.ResponseContent).ReadToEnd());
                Assert.True(sender.Duration > TimeSpan.Zero);
            }
        }
    }
}
