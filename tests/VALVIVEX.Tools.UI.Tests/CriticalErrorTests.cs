// Reporting a critical error: the dialog shows the error, the user adds a note and sends it; the
// error web service (the loopback stand-in) receives the report. Also the error and help boxes of
// BaseFormTemplate.ShowError, which look for a UserException in the chain of inner exceptions.
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using LoopbackServers;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.UI.Common;
using VALVIVEX.Tools.UI.CriticalError;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class CriticalErrorTests
    {
        readonly BubbleFixture fixture;

        public CriticalErrorTests(BubbleFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void The_user_note_is_sent_to_the_error_service() => fixture.Run(() =>
        {
            var service = new LoopbackServers.ExceptionService();
            service.Start(18431);
            try
            {
                var resolver = new DefaultCriticalExceptionResolver("http://127.0.0.1:18431/ExceptionService/",
                    "MUDr. Peter Vzorový", "lekar@ambulancia.example", "12345678", "C0001234", "GALNOBEX", "5.2.1");
                string shownTitle = null, answer = null;
                Ui.When("CriticalErrorForm", form =>
                {
                    shownTitle = form.Text;
                    Ui.Field<TextBox>(form, "txtSteps").Text = "Otevřel jsem kartu pacienta.";
                    Ui.When("MessageBoxForm", box => answer = Ui.ReadAndClose(box));
                    Ui.Field<Button>(form, "btnSend").PerformClick();
                });
                resolver.ResolveEx(null, new InvalidOperationException("Databáze není dostupná."), new StackTrace(true), null, "při ukládání");

                Assert.Equal("GALNOBEX - Chyba", shownTitle);
                Assert.Contains("odesláno", answer);
                var report = Assert.Single(service.Reports).Value;
                Assert.Equal("MUDr. Peter Vzorový", report["Name"]);
                Assert.Equal("Otevřel jsem kartu pacienta.", report["StepsToReplicate"]);
                Assert.Equal("při ukládání", report["Comment"]);
                Assert.Equal("12345678", report["ICZ"]);
                Assert.Equal("c0001234", report["SapId"]);
                Assert.Contains("Databáze není dostupná.", report["ExceptionText"]);
            }
            finally
            {
                service.Stop();
            }
        });

        [Fact]
        public void When_the_service_cannot_be_reached_the_user_is_told_and_the_dialog_stays() => fixture.Run(() =>
        {
            var resolver = new DefaultCriticalExceptionResolver("http://127.0.0.1:18438/ExceptionService/");
            string answer = null;
            bool stillOpen = false;
            Ui.When("CriticalErrorForm", form =>
            {
                Ui.When("MessageBoxForm", box => answer = Ui.ReadAndClose(box));
                Ui.Field<Button>(form, "btnSend").PerformClick();
                stillOpen = form.Visible;
                form.Close();
            });
            resolver.ResolveError(0, "System.Exception: test", "   at X.Y()", "Kritická chyba");
            Assert.Contains("nepodařilo odeslat", answer);
            Assert.True(stillOpen);
        });

        [Fact]
        public void The_steps_to_replicate_the_caller_gives_are_shown_in_the_dialog() => fixture.Run(() =>
        {
            var resolver = new DefaultCriticalExceptionResolver("http://127.0.0.1:18438/ExceptionService/");
            string steps = null;
            Ui.When("CriticalErrorForm", form => { steps = Ui.Field<TextBox>(form, "txtSteps").Text; form.Close(); });
            resolver.FailException(new Exception("test"), "při tisku", null, new[] { "Otevřel jsem kartu.", "Vytiskl jsem ji." }, null);
            Assert.Contains("Otevřel jsem kartu.", steps);
            Assert.Contains("Vytiskl jsem ji.", steps);
        });

        public class Params : IGuiParams
        {
            public static RecordingResolver Resolver = new RecordingResolver();
            public float CustomScalingFactor => 1;
            public string DefaultHelpUrl => null;
            public ICriticalExceptionResolver CriticalExceptionResolver => Resolver;
            public IUserPreferencesPersistor UserPreferencesPersistor => null;
        }

        public class RecordingResolver : ICriticalExceptionResolver
        {
            public Exception Resolved;
            public void Resolve(IWin32Window dlgOwner, Exception exception, StackTrace sourceCallStack) => Resolved = exception;
        }

        [Fact]
        public void ShowError_shows_the_message_of_a_UserException_found_among_the_inner_exceptions() => fixture.Run(() =>
        {
            string shown = null;
            Ui.When("MessageBoxForm", box => shown = Ui.ReadAndClose(box));
            var error = new AggregateException(new InvalidOperationException("obal", new UserException("Chybí IČZ zařízení.", new Exception("detail"))));
            BaseFormTemplate<Params>.ShowError(null, error);
            Assert.Contains("Chybí IČZ zařízení.", shown);
            Assert.Contains("(detail)", shown);
            Assert.Null(Params.Resolver.Resolved);
        });

        [Fact]
        public void ShowError_hands_any_other_exception_to_the_critical_error_resolver() => fixture.Run(() =>
        {
            var error = new InvalidOperationException("bez uživatelské chyby");
            BaseFormTemplate<Params>.ShowError(null, error);
            Assert.Same(error, Params.Resolver.Resolved);
            Params.Resolver.Resolved = null;
        });
    }
}
