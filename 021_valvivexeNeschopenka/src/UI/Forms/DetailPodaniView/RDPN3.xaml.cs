/*
 * WPF user control with no code-behind logic; its layout is defined in the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    /// <summary>
    /// Interakční logika pro RDPN3.xaml
    /// </summary>
    public partial class RDPN3 : System.Windows.Controls.UserControl
    {
        public RDPN3()
        {
            // Must run first in the constructor, since named XAML elements exist only afterwards.
            InitializeComponent();
        }
    }
}
