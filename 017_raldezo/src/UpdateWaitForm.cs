using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace raldezo
{
    /// <summary>
    /// Čekací okno po dobu aktualizace: zavře se, jakmile aktualizace (úloha) skončí.
    /// </summary>
    public class UpdateWaitForm : Form
    {
        private readonly Task activity;

        public UpdateWaitForm(Task activity)
        {
            this.activity = activity;
            Text = "Aktualizace";
            ClientSize = new Size(360, 90);
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "Probíhá aktualizace, čekejte prosím..." });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            var scheduler = TaskScheduler.FromCurrentSynchronizationContext();
            activity.ContinueWith(t => Close(), scheduler);
        }
    }
}
