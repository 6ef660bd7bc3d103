/*
 * Code-behind for a WPF user control; its constructor only builds the XAML-defined elements.
 */
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    public partial class PodaniPtNp : UserControl {
        public PodaniPtNp() { InitializeComponent(); }
    }
}
