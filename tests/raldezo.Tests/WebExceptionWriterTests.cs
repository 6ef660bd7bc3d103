using System;
using raldezo.Tokeny;
using Xunit;

namespace raldezo.Tests
{
    public class WebExceptionWriterTests
    {
        [Fact]
        public void ErrorDocumentKeepsAMessageWithQuotesAndBackslashes()
        {
            const string message = "Soubor \"C:\\data\\token.json\" nelze načíst.";
            using (var writer = new WebExceptionWriter(new Exception(message), "https://127.0.0.1:1/ncc/dpgw/token"))
                Assert.Equal(message, (string)writer.toJson(null)["originalErrors"]["errors"]["message"]);
        }
    }
}
