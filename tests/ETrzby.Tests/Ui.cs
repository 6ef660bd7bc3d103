// Plays the user at the screens a job opens: the job runs on the tests' UI thread with a timer (it ticks inside the
// modal loops) that notes each window that opens and closes it, so that the job returns. Nothing waits for focus or
// activation (Xvfb has no window manager), and the test gives up on a job that has not returned in time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace ETrzby.Tests
{
    static class Ui
    {
        static readonly TimeSpan Limit = TimeSpan.FromSeconds(90);

        /// <summary>The texts of the windows closed so far (for failure messages).</summary>
        public static readonly List<string> Texts = new List<string>();

        static IEnumerable<string> AllTexts(Control control) =>
            new[] { control.Text }.Concat(control.Controls.Cast<Control>().SelectMany(AllTexts)).Where(t => !string.IsNullOrWhiteSpace(t));

        /// <summary>Runs the job, closing every window it opens (the wait dialog closes itself); gives the window types seen.</summary>
        public static List<string> Run(Action job, Func<Form, bool> onShown = null)
        {
            var seen = new List<string>();
            Exception error = null;
            var done = new ManualResetEventSlim();
            Jobs.Add(() =>
            {
                try
                {
                    RunHere(job, onShown, seen);
                }
                catch (Exception e)
                {
                    error = e;
                }
                done.Set();
            });
            if (!done.Wait(Limit))
                throw new TimeoutException($"The job did not return within {Limit.TotalSeconds} s; windows seen: {string.Join(", ", seen)}");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            return seen;
        }

        // One thread for all the jobs' windows: Mono's WinForms posts every synchronization-context callback (the wait
        // dialog closes itself so) to the thread that made its first control (ServerFixture starts this thread first).
        static readonly BlockingCollection<Action> Jobs = StartUiThread();

        static BlockingCollection<Action> StartUiThread()
        {
            var jobs = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                using (new Control()) { } // the first control made in the process makes that context's thread: this one
                foreach (var run in jobs.GetConsumingEnumerable())
                    run();
            }) { IsBackground = true, Name = "ui" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return jobs;
        }

        static void RunHere(Action job, Func<Form, bool> onShown, List<string> seen)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 300 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!form.Visible || form.GetType().Name == "WaitingForm")
                            continue;
                        string name = form.GetType().Name;
                        Texts.Add(name + ": " + string.Join(" ", AllTexts(form)));
                        lock (seen)
                            if (seen.LastOrDefault() != name)
                                seen.Add(name);
                        if (onShown == null || onShown(form))
                            form.Close();
                    }
                };
                timer.Start();
                job();
            }
        }
    }
}
