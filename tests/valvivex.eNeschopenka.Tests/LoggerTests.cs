using valvivex.eNeschopenka.logger;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void SafeXml_masks_every_password_of_the_document()
        {
            var xml = Logger.SafeXml("<a><b><password>abc</password></b><c><password>de</password></c></a>");
            Assert.Equal("<a><b><password>***</password></b><c><password>**</password></c></a>", xml.OuterXml);
        }
    }
}
