/*
 * Code-behind for a WPF user control with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    public partial class PodaniPhdzd : UserControl {
        public PodaniPhdzd() { InitializeComponent(); }
    }
}
