// Drives the modal windows of the jobs as a user would: waits on the UI thread until a window of the
// wanted type is shown, then acts on it (fills it in, clicks, closes).
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace VALVIVEX.Tools.UI.Tests
{
    static class Ui
    {
        /// <summary>
        /// Runs <paramref name="act"/> on the first visible open form whose type name is <paramref name="typeName"/>,
        /// polling from a timer of the calling thread (so it runs inside ShowDialog's message loop).
        /// </summary>
        public static Timer When(string typeName, Action<Form> act, int timeoutMs = 15000)
        {
            var started = DateTime.UtcNow;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName && f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    act(form);
                }
                else if ((DateTime.UtcNow - started).TotalMilliseconds > timeoutMs)
                {
                    timer.Stop();
                    // Innermost first: Mono hangs when a modal form closes under a nested one.
                    foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).Reverse().ToList())
                        f.Close();
                }
            };
            timer.Start();
            return timer;
        }

        public static T Field<T>(object target, string name)
        {
            var type = target.GetType();
            while (type != null)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
                type = type.BaseType;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            var method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            return method.Invoke(target, args);
        }

        /// <summary>
        /// The text of a message box (Mono shows it as a form with a label); closes it.
        /// </summary>
        public static string ReadAndClose(Form box)
        {
            string text = string.Join("\n", box.Controls.Cast<Control>().Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)));
            var field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
                text = field.GetValue(box) as string ?? text;
            box.Close();
            return text;
        }
    }
}
