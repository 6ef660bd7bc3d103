/*
 * WPF user control whose code-behind adds no logic beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    /// <summary>
    /// Interakční logika pro HOL.xaml
    /// </summary>
    public partial class HOL : System.Windows.Controls.UserControl
    {
        public HOL()
        {
            // Builds the controls declared in the paired XAML, so named elements can be used only
            // after this call.
            InitializeComponent();
        }
    }
}
