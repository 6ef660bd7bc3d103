using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    public class ExceptionWriterTests
    {
        [Theory]
        [InlineData(typeof(ArgumentNullException), -1004)]
        [InlineData(typeof(JsonSerializationException), -1010)]
        [InlineData(typeof(TaskCanceledException), -1018)]
        [InlineData(typeof(UriFormatException), -1020)]
        [InlineData(typeof(FileNotFoundException), -1038)]
        [InlineData(typeof(TimeoutException), -1019)]
        [InlineData(typeof(IOException), -1036)]
        [InlineData(typeof(InvalidOperationException), -1049)]
        public void ExceptionWriterGivesADerivedExceptionItsOwnErrorCode(Type type, int code)
        {
            using (var writer = new ExceptionWriter((Exception)Activator.CreateInstance(type)))
                Assert.Equal(code, writer.ErrorCode);
        }
    }
}
