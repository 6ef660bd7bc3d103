/*
 * A menu item whose command state (EnabledSpecial) is set by the screen from the selected record.
 */
using System.Windows.Forms;

namespace ETrzby.UI
{
    internal class SpecialToolStripMenuItem : ToolStripMenuItem
    {
        /// <summary>Whether the command applies to the current selection; the item is enabled accordingly.</summary>
        public bool EnabledSpecial
        {
            get => Enabled;
            set => Enabled = value;
        }
    }
}
