using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    /// <summary>
    /// Interaction logic for PodaniRpop1.xaml
    /// </summary>
    public partial class PodaniRpop1 : UserControl {
        public PodaniRpop1() { InitializeComponent(); }
    }
}
