using System;
using System.Drawing;
using System.Windows.Forms;

namespace raldezo.ClientServices
{
    /// <summary>
    /// Dialog zálohy / obnovy databáze: vypisuje průběh úlohy serveru (IObservable&lt;IProgress&gt;), tlačítkem ji lze zrušit.
    /// Výsledek: true = úloha skončila, false = úloha selhala, null = zrušeno uživatelem.
    /// </summary>
    internal class BackupRestoreForm : Form
    {
        private readonly ListBox progressList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        private readonly Button closeButton = new Button { Dock = DockStyle.Bottom, Height = 32, Text = "&Přerušit" };
        private readonly IObservable<IProgress> progress;
        private readonly Action cancel;
        private IDisposable subscription;
        private bool finished;

        public BackupRestoreForm(string caption, IObservable<IProgress> progress, Action cancel)
        {
            this.progress = progress;
            this.cancel = cancel;
            Text = caption;
            ClientSize = new Size(520, 300);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(progressList);
            Controls.Add(closeButton);
            closeButton.Click += (s, e) => Close();
        }

        public bool? Result { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            subscription = progress.ObserveOn(this).Subscribe(
                p => progressList.Items.Add(p.Text),
                ex => Finish(false, ex.Message),
                () => Finish(true, null));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!finished)
            {
                cancel();
            }
            subscription?.Dispose();
            base.OnFormClosing(e);
        }

        private void Finish(bool result, string error)
        {
            finished = true;
            Result = result;
            if (error != null)
            {
                progressList.Items.Add(error);
            }
            closeButton.Text = "&Zavřít";
        }
    }
}
