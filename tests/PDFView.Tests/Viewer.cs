// Test helper: the control in a window, as the native host shows it, and its inner controls by field name.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PDFView.Tests
{
    internal sealed class Viewer : IDisposable
    {
        public readonly Form Form = new Form { Width = 900, Height = 700 };
        public readonly PDFViewControl Control = new PDFViewControl { Dock = DockStyle.Fill };

        public Viewer()
        {
            Form.Controls.Add(Control);
            Form.Show();
            Application.DoEvents();
        }

        public T Field<T>(string name) =>
            (T)typeof(PDFViewControl).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Control);

        public string CurrentPage => Field<ToolStripTextBox>("toolStripTextAkt").Text;

        public string PageCount => Field<ToolStripLabel>("toolStripLabCount").Text;

        public bool TabEnabled(string name) => Field<TabControl>("tabControl").TabPages.Cast<TabPage>().Single(p => p.Name == name).Enabled;

        public void Key(Keys keys)
        {
            Control.MyKeyDown(this, new KeyEventArgs(keys));
            Application.DoEvents();
        }

        /// <summary>Runs action while a timer closes the message box (or dialog) it opens, recording its caption.</summary>
        public static string WithDialog(Action action, Action<Form> onDialog = null)
        {
            string caption = null;
            var timer = new Timer { Interval = 300 };
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (top == null) return;
                timer.Stop();
                caption = top.Text;
                onDialog?.Invoke(top);
                top.DialogResult = DialogResult.Cancel;
                top.Close();
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return caption;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
        }
    }
}
