// The wait dialogs: the wait form of the factory (cancel cancels its token) and the cancellable wait
// form that runs a function while it shows (its result comes back; abort gives UserCancelledException).
using System;
using System.Threading;
using System.Windows.Forms;
using VALVIVEX.Tools.Exceptions;
using VALVIVEX.Tools.UI.Forms;
using VALVIVEX.Tools.UI.AsyncForms;
using Xunit;

namespace VALVIVEX.Tools.UI.Tests
{
    [Collection("UI")]
    public class WaitFormTests
    {
        readonly BubbleFixture fixture;

        public WaitFormTests(BubbleFixture fixture) { this.fixture = fixture; }

        [Fact]
        public void Cancelling_the_wait_form_cancels_its_token() => fixture.Run(() =>
        {
            using (var factory = new WaitFormFactory { ShowWaitForm = true })
            {
                var tokens = new CancellationTokenSource();
                factory.Caption("Načítám pacienty");
                string caption = null;
                Ui.When("WaitForm", form =>
                {
                    caption = form.Text;
                    Ui.Field<Button>(form, "btnCancel").PerformClick();
                });
                Assert.Equal(DialogResult.Cancel, factory.ShowDialog(true, tokens));
                Assert.True(tokens.IsCancellationRequested);
                Assert.Equal("Načítám pacienty", caption);
            }
        });

        [Fact]
        public void The_wait_form_shows_again_after_it_was_switched_off_and_on() => fixture.Run(() =>
        {
            using (var factory = new WaitFormFactory { ShowWaitForm = true })
            {
                factory.ShowWaitForm = false;
                factory.ShowWaitForm = true;
                using (Ui.When("WaitForm", form => Ui.Field<Button>(form, "btnCancel").PerformClick()))
                    Assert.Equal(DialogResult.Cancel, factory.ShowDialog(true, new CancellationTokenSource()));
            }
        });

        [Fact]
        public void The_cancellable_wait_form_returns_the_result_or_throws_UserCancelledException_on_abort() => fixture.Run(() =>
        {
            Assert.Equal(42, CancellableWaitForm.InvokeFunction(null, () => { Thread.Sleep(300); return 42; }, "Počítám"));

            var canceller = new CancellationTokenSource();
            Ui.When("CancellableWaitForm", form => Ui.Field<Button>(form, "btnAbort").PerformClick());
            Assert.Throws<UserCancelledException>(() => CancellableWaitForm.InvokeAction(null,
                () => canceller.Token.WaitHandle.WaitOne(10000), "Čekám", null, canceller));
        });
    }
}
