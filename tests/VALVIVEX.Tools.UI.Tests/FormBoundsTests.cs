// A window derived from BaseFormTemplate keeps its bounds in the user's preferences when it closes
// and gets them back when it opens again.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Common;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class FormBoundsTests
    {
        readonly BubbleFixture fixture;

        public FormBoundsTests(BubbleFixture fixture) { this.fixture = fixture; }

        public class Store : IUserPreferencesPersistor
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public int Saved;
            public string this[string key, string name]
            {
                get => Values.TryGetValue(key + "|" + name, out var v) ? v : null;
                set { if (value == null) Values.Remove(key + "|" + name); else Values[key + "|" + name] = value; }
            }
            public void Save() => Saved++;
        }

        public class Params : IGuiParams
        {
            public static readonly Store Preferences = new Store();
            public float CustomScalingFactor => 1;
            public string DefaultHelpUrl => null;
            public ICriticalExceptionResolver CriticalExceptionResolver => null;
            public IUserPreferencesPersistor UserPreferencesPersistor => Preferences;
        }

        class Detail : BaseFormTemplate<Params>
        {
            public Detail() { Name = "Detail"; StartPosition = FormStartPosition.CenterScreen; Size = new Size(300, 200); }
        }

        [Fact]
        public void A_form_saves_its_bounds_on_close_and_restores_them_when_shown_again() => fixture.Run(() =>
        {
            var bounds = new Rectangle(120, 90, 420, 260);
            using (var form = new Detail())
            {
                form.Show();
                form.Bounds = bounds;
                Application.DoEvents();
                form.Close();
            }
            Assert.NotNull(Params.Preferences["Detail", "RelativeBounds"]);
            Assert.Equal("Normal", Params.Preferences["Detail", "WindowState"]);
            using (var form = new Detail())
            {
                form.Show();
                Application.DoEvents();
                Assert.Equal(bounds.Location, form.Location);
                Assert.Equal(bounds.Size, form.Size);
                form.Close();
            }
        });
    }
}
