/*
 * Code-behind for a WPF user control whose whole layout is defined in its XAML.
 */
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    public partial class PodaniPdp : UserControl {
        public PodaniPdp() { InitializeComponent(); }
    }
}
