using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using valvivex.eNeschopenka.UI.Forms;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>The wait form's Cancel closes the dialog; the send's end then closes it again from a pool thread.</summary>
    [Collection("module")]
    public class WaitFormFactoryTests
    {
        [Fact]
        public void TheSendEndsAfterTheUsersCancel()
        {
            Module.Sender();
            using (var wait = new WaitFormFactory(null, null, true))
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.OfType<WaitForm>().ToList())
                    {
                        form.btnCancel.Enabled = true;
                        form.btnCancel.PerformClick();
                    }
                };
                timer.Start();
                wait.ShowDialog();
                timer.Stop();
                ComStarter.Core.CsszUserCancel = false;
                Assert.True(wait.IsCanceled);
                Task.Run(() => wait.Close()).Wait();
            }
        }
    }
}
