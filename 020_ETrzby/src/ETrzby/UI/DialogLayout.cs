/*
 * Builds the common frame of the module's plain dialogs: a content control filling the form and a bottom row of
 * buttons (right to left, the first one is the default).
 */
using System.Drawing;
using System.Windows.Forms;

namespace ETrzby.UI
{
    internal static class DialogLayout
    {
        internal static FlowLayoutPanel AddButtons(Form form, params Button[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 38, Padding = new Padding(4), Name = "pnlButtons" };
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                buttons[i].AutoSize = true;
                buttons[i].MinimumSize = new Size(80, 26);
                panel.Controls.Add(buttons[i]);
            }
            form.Controls.Add(panel);
            return panel;
        }

        internal static Button Button(string name, string text, DialogResult result = DialogResult.None) =>
            new Button { Name = name, Text = text, DialogResult = result };
    }
}
