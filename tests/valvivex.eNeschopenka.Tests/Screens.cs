using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using valvivex.lib;

namespace valvivex.eNeschopenka.Tests
{
    /// <summary>
    /// Answers the modal windows a call opens, as a user at the screen would: a timer on the calling thread looks at the
    /// open forms while the call runs its modal loop and hands each new one to the answer, which may click, type or close.
    /// </summary>
    public static class Screens
    {
        public static List<string> Run(Func<Form, bool> answer, Action call)
        {
            var seen = new List<string>();
            var done = new HashSet<Form>();
            using (var timer = new Timer { Interval = 250 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (done.Contains(form) || !form.Visible || !form.IsHandleCreated)
                            continue;
                        if (answer(form))
                        {
                            seen.Add(form.Text + ": " + Text(form));
                            done.Add(form);
                        }
                    }
                };
                timer.Start();
                call();
                timer.Stop();
            }
            return seen;
        }

        /// <summary>Closes every message the call shows and keeps its text.</summary>
        public static List<string> Dismissing(Action call) => Run(f => { f.BeginInvoke((Action)f.Close); return true; }, call);

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public static string Text(Control parent) => string.Join(" | ", All(parent).Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)));

        public static Button Button(Control parent, string text) =>
            All(parent).OfType<Button>().First(b => b.Text.Replace("&", "") == text);

        /// <summary>Types a path into a file dialog's name box and presses its open/save button.</summary>
        public static void ChooseFile(Form dialog, string path)
        {
            var name = All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            name.Text = path;
            All(dialog).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save" || b.Text == "&Open" || b.Text == "&Save").PerformClick();
        }

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }

    /// <summary>
    /// The tests' error resolver (App.config names it to the container, as a host names its own): it keeps the errors the
    /// module hands on instead of showing the critical-error window, which no one would close in a test run.
    /// </summary>
    public class KeptErrors : IValvivexExceptionResolver
    {
        public static readonly List<string> Messages = new List<string>();

        public void FailException(Exception ex, string detailMessage, System.Diagnostics.StackTrace sourceStack, string[] trackLines, object dlgOwner)
        {
            lock (Messages)
                Messages.Add(detailMessage + ": " + ex.Message);
        }
    }
}
