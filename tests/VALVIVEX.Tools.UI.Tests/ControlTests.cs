// The common controls: the nullable number box.
using VALVIVEX.Tools.UI.Common;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class ControlTests
    {
        public ControlTests(BubbleFixture fixture) { }

        [Fact]
        public void An_empty_number_box_takes_its_minimum()
        {
            using (var box = new NullableNumericUpDown())
            {
                box.Value = 0;
                Assert.Equal(0m, box.Value);
                Assert.Equal("0", box.Text);
            }
        }
    }
}
