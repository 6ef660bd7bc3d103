/*
 * WPF user control whose constructor just loads the layout from its paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    /// <summary>
    /// Interakční logika pro ZOLUSU.xaml
    /// </summary>
    public partial class ZOLUSU : System.Windows.Controls.UserControl
    {
        public ZOLUSU()
        {
            // Loads the markup-defined content; without this call the control would show nothing.
            InitializeComponent();
        }
    }
}
