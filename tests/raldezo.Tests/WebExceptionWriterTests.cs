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

        [Fact]
        public void EachExceptionTypeGetsItsOwnCode()
        {
            // a type derived from one tested earlier keeps its own code; SystemException takes only the rest
            Assert.Equal(-19, new ExceptionTypeConvert(new TimeoutException()).ErrorCode);
            Assert.Equal(-49, new ExceptionTypeConvert(new InvalidOperationException()).ErrorCode);
            Assert.Equal(-38, new ExceptionTypeConvert(new System.IO.FileNotFoundException()).ErrorCode);
            Assert.Equal(-4, new ExceptionTypeConvert(new ArgumentNullException()).ErrorCode);
            Assert.Equal(-17, new ExceptionTypeConvert(new InvalidCastException()).ErrorCode);
        }
    }
}
