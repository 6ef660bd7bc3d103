// Plays the user at the screens a job opens: a timer on the test's own UI thread (it ticks inside the modal loop)
// notes each window that opens and closes it, so that the job returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ETrzby.Tests
{
    static class Ui
    {
        /// <summary>The texts of the windows closed so far (for failure messages).</summary>
        public static readonly List<string> Texts = new List<string>();

        static IEnumerable<string> AllTexts(Control control) =>
            new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(AllTexts)).Where(t => !string.IsNullOrWhiteSpace(t));

        /// <summary>Runs the job, closing every window it opens (the wait dialog closes itself); gives the window types seen.</summary>
        public static List<string> Run(Action job, Func<Form, bool> onShown = null)
        {
            var seen = new List<string>();
            using (var timer = new Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || form.GetType().Name == "WaitingForm")
                            continue;
                        string name = form.GetType().Name;
                        Texts.Add(name + ": " + string.Join(" ", AllTexts(form)));
                        if (seen.LastOrDefault() != name)
                            seen.Add(name);
                        if (onShown == null || onShown(form))
                            form.Close();
                    }
                };
                timer.Start();
                job();
            }
            return seen;
        }
    }
}
