/*
 * WPF user control that only loads its XAML-defined layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    /// <summary>
    /// Interakční logika pro ZOLUSOU.xaml
    /// </summary>
    public partial class ZOLUSOU : System.Windows.Controls.UserControl
    {
        public ZOLUSOU()
        {
            // Creates and connects the elements declared in the XAML markup for this instance.
            InitializeComponent();
        }
    }
}
