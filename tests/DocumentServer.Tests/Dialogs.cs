// Test helper: plays the user in front of the part's modal dialogs. Each step runs on a UI timer against the form on top.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocumentServer.Tests
{
    internal static class Dialogs
    {
        /// <summary>Runs show (which opens a modal dialog) while the steps act on the top form, one step per tick.</summary>
        public static T Drive<T>(Func<T> show, params Action<Form>[] steps)
        {
            var queue = new Queue<Action<Form>>(steps);
            var timer = new Timer { Interval = 300 };
            Exception failure = null;
            int idle = 0;
            timer.Tick += (s, e) =>
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null) return;
                if (queue.Count == 0)
                {
                    if (++idle > 30) top.Close(); // a dialog nobody expected: close it so the test ends
                    return;
                }
                try { queue.Dequeue()(top); }
                catch (Exception ex) { failure = ex; queue.Clear(); top.Close(); }
            };
            timer.Start();
            try { return show(); }
            finally
            {
                timer.Stop();
                timer.Dispose();
                if (failure != null) throw new Exception("dialog step failed", failure);
            }
        }

        public static TControl Field<TControl>(object form, string name) where TControl : class
        {
            var field = form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return (TControl)field.GetValue(form);
        }

        /// <summary>Clicks after the tick returns, so that a dialog the click opens gets ticks of its own.</summary>
        public static Action<Form> Click(string button) => f =>
        {
            Button b = Field<Button>(f, button);
            f.BeginInvoke(new Action(() => b.PerformClick()));
        };

        public static Action<Form> Type(string textBox, string text) => f => Field<TextBox>(f, textBox).Text = text;

        /// <summary>Closes the message box (or any dialog) on top, after recording its caption.</summary>
        public static Action<Form> Dismiss(List<string> captions = null) => f =>
        {
            captions?.Add(f.Text);
            f.DialogResult = DialogResult.OK;
            f.Close();
        };

        public static Action<Form> Wait => f => { };
    }
}
