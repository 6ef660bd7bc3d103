// The notification bubble as a host drives it through IBubbleComponent: initialisation, tray icon,
// each kind of bubble, de-duplication and the cap of the document list, paging, close-all and the
// size the user picks (kept in the preferences file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using VALVIVEX.Tools.UI.Bubble;
using VALVIVEX.Tools.UI.Bubble.Version2;
using VALVIVEX.Tools.UI.CriticalError;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class BubbleTests : IDisposable
    {
        const string InitXml = "<InitParams><FormScalingFactor>200</FormScalingFactor><EmployeeName>MUDr. Peter Vzorový</EmployeeName>"
            + "<EmployeeEmail>lekar@ambulancia.example</EmployeeEmail><HcpCode>12345678</HcpCode><LicenceSerial>C0001234</LicenceSerial>"
            + "<ProductName>GALNOBEX</ProductName><ProductVersion>5.2.1</ProductVersion></InitParams>";

        readonly string prefsFile = Path.Combine(Path.GetTempPath(), "bubble-prefs-" + Guid.NewGuid().ToString("N") + ".xml");
        readonly ICriticalExceptionResolver originalResolver = BubbleGuiParams.CriticalExceptionResolver;

        readonly BubbleFixture fixture;

        public BubbleTests(BubbleFixture fixture)
        {
            this.fixture = fixture;
            BubbleGuiParams.UserPreferencesPersistor = new BubbleUserPreferences(prefsFile);
        }

        public void Dispose()
        {
            BubbleGuiParams.CriticalExceptionResolver = originalResolver;
            BubbleGuiParams.FormScalingFactor = 100;
            File.Delete(prefsFile);
        }

        /// <summary>
        /// The shared component with an empty document list and no window, as a fresh one.
        /// </summary>
        IDisposable Create(out IBubbleComponent com)
        {
            var component = fixture.Component;
            com = component;
            component.MaxDocumentCount = 0;
            Documents(fixture.Component).Clear();
            var form = Ui.Field<BubbleFormBase>(fixture.Component, "_form");
            if (form != null && !form.IsDisposed)
                form.Invoke((Action)form.Close);
            return new NoDispose();
        }

        static BubbleComponent Fresh(out IBubbleComponent com)
        {
            var component = new BubbleComponent();
            com = component;
            com.AutoShowExceptions = false;
            return component;
        }

        class NoDispose : IDisposable { public void Dispose() { } }

        [Fact]
        public void Init_by_xml_string_and_by_stream_hands_the_user_to_the_resolver_and_clamps_the_scaling()
        {
            var resolver = new DefaultCriticalExceptionResolver("http://127.0.0.1:18439/");
            BubbleGuiParams.CriticalExceptionResolver = resolver;
            using (Fresh(out var com))
            {
                Assert.False(com.IsInitialized);
                com.InitByXmlString(InitXml);
                Assert.True(com.IsInitialized);
                Assert.Equal(160, com.FormScalingFactor);
                Assert.Equal("MUDr. Peter Vzorový", resolver.UserName);
                Assert.Equal("12345678", resolver.UserHcpCode);
                Assert.Equal("GALNOBEX", resolver.ProductName);
            }
            using (Fresh(out var com))
            {
                com.InitByXmlStream(new MemoryComStream(Encoding.UTF8.GetBytes(InitXml.Replace(">200<", ">10<").Replace("5.2.1", "5.3"))));
                Assert.True(com.IsInitialized);
                Assert.Equal(60, com.FormScalingFactor);
                Assert.Equal("5.3", resolver.ProductVersion);
            }
        }

        [Fact]
        public void Init_without_a_product_name_fails_and_the_error_is_kept()
        {
            using (Fresh(out var com))
            {
                Assert.Throws<ArgumentException>(() => com.InitByXmlString("<InitParams><EmployeeName>X</EmployeeName></InitParams>"));
                Assert.IsType<ArgumentException>(com.GetLastException());
                Assert.False(com.IsInitialized);
                Assert.Throws<InvalidOperationException>(() => com.ShowBubble("<p>x</p>"));
            }
        }

        [Fact]
        public void The_tray_icon_is_created_and_its_text_is_limited_to_63_characters()
        {
            using (Create(out var com))
            {
                com.InitByXmlString(InitXml);
                com.CreateValvivexNotifyIcon("VALVIVEX");
                var icon = Ui.Field<NotifyIcon>(fixture.Component, "_notifyIcon");
                Assert.NotNull(icon.Icon);
                Assert.Equal("VALVIVEX", icon.Text);
                Assert.Throws<ArgumentOutOfRangeException>(() => com.CreateValvivexNotifyIcon(new string('x', 64)));
            }
        }

        [Fact]
        public void Every_kind_of_bubble_shows_its_content()
        {
            using (Create(out var com))
            {
                com.InitByXmlString(InitXml);
                com.ShowBubble("<p>Obyčejná <b>HTML</b> zpráva</p>", "https://www.valvivex.example/", BubbleSkin.Default, 30, "html");
                Assert.Contains("Obyčejná HTML zpráva", Shown(fixture.Component));

                com.ShowRssMessageBubble("Nová verze\r\nje k dispozici", "Aktualizace", "Verze 5.3", "", 30, "rss");
                var rss = Shown(fixture.Component);
                Assert.Contains("Aktualizace", rss);
                Assert.Contains("Nová verze\r\nje k dispozici", rss);
                Assert.DoesNotContain("Zobrazit celou zprávu", rss);

                com.ShowInternalInfoBubble("Servis v sobotu", "Odstávka", "", 30, "int");
                Assert.Contains("Servis v sobotu", Shown(fixture.Component));
                com.ShowPartnerMessageBubble("Sleva na školení", "Partner", "", 30, "par");
                Assert.Contains("Sleva na školení", Shown(fixture.Component));

                var ek = com.CreateEmptyEKontrolBubbleParams();
                ek.CeleJmenoPacienta = "Jana Nováková";
                ek.CisloPojistence = "8551011234";
                ek.KodPojistovny = "111";
                ek.Registrace.Add("014", "12345014", "Zubní ordinace", new DateTime(2021, 9, 15));
                ek.ErrorMessage = "Pojištěnec není registrován";
                com.ShowEKontrolBubbleXml(ek.ToXml(), 30, "ek");
                var ekText = Shown(fixture.Component);
                Assert.Contains("Jana Nováková (8551011234)", ekText);
                Assert.Contains("Zubní ordinace", ekText);
                Assert.Contains("Pojištěnec není registrován", ekText);

                var cb = com.CreateEmptyClickBoxBubbleParams();
                cb.PocetZprav = 3;
                com.ShowClickBoxBubble(cb, 30, "cb");
                var cbText = Shown(fixture.Component);
                Assert.Contains("Máte 3 nových nezpracovaných zpráv", cbText);
                Assert.DoesNotContain("Omlouváme se", cbText);

                com.ShowValvivexNewsMessageBubble("Popis novinky", "Novinka", "Titulek", "https://www.valvivex.example/n", ValvivexNewsColor.Red, 30, "news");
                Assert.Contains("Popis novinky", Shown(fixture.Component));
                Assert.Equal(BubbleSkin.ValvivexNewsRed, Documents(fixture.Component).Last().Skin);
                Assert.Equal(7, Documents(fixture.Component).Count);
            }
        }

        [Fact]
        public void Documents_with_the_same_message_id_replace_each_other_and_the_oldest_go_over_the_cap()
        {
            using (Create(out var com))
            {
                com.InitByXmlString(InitXml);
                com.MaxDocumentCount = 2;
                com.ShowInternalInfoBubble("první", "1", "", 30, "m1");
                com.ShowInternalInfoBubble("druhá", "2", "", 30, "m2");
                com.ShowInternalInfoBubble("první znovu", "1", "", 30, "m1");
                Assert.Equal(new[] { "m2", "m1" }, Documents(fixture.Component).Select(d => d.MessageId));
                com.ShowInternalInfoBubble("třetí", "3", "", 30, "m3");
                Assert.Equal(new[] { "m1", "m3" }, Documents(fixture.Component).Select(d => d.MessageId));
                Assert.Contains("první znovu", MyWebBrowser.ToPlainText(Documents(fixture.Component)[0].HtmlContent));
            }
        }

        [Fact]
        public void Paging_close_all_and_the_chosen_size_kept_in_the_preferences()
        {
            using (Create(out var com))
            {
                com.InitByXmlString(InitXml.Replace(">200<", ">100<"));
                com.ShowInternalInfoBubble("první", "1", "", 30, "m1");
                com.ShowInternalInfoBubble("druhá", "2", "", 30, "m2");
                var form = Ui.Field<BubbleFormBase>(fixture.Component, "_form");
                form.Invoke((Action)(() =>
                {
                    Assert.Equal(1, form.CurrentDocumentIndex);
                    Assert.Equal("2/2", Ui.Field<Label>(form, "lblRecNum").Text);
                    Ui.Call(form, "Prev_Click", form, EventArgs.Empty);
                    Assert.Equal(0, form.CurrentDocumentIndex);
                    Assert.Contains("první", Ui.Field<MyWebBrowser>(form, "webBrowser").PlainText);

                    var big = Ui.Field<ToolStripMenuItem>(form, "miBig");
                    float before = form.Font.Size;
                    Ui.Call(form, "contextMenuStrip_ItemClicked", form, new ToolStripItemClickedEventArgs(big));
                    Assert.True(form.Font.Size > before);

                    Ui.Call(form, "CloseAll_Click", form, EventArgs.Empty);
                    Assert.False(form.Visible);
                }));
                Assert.Empty(Documents(fixture.Component));
            }
            Assert.Equal("Bigger", new BubbleUserPreferences(prefsFile)["BubbleForm2", "UserScaling"]);
        }

        static List<IBubbleDocument> Documents(BubbleComponent component) => Ui.Field<List<IBubbleDocument>>(component, "_bubbleDocuments");

        static string Shown(BubbleComponent component)
        {
            var form = Ui.Field<BubbleFormBase>(component, "_form");
            return (string)form.Invoke((Func<string>)(() => Ui.Field<MyWebBrowser>(form, "webBrowser").PlainText));
        }
    }
}
