using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    /// <summary>
    /// Interaction logic for PodaniRpdp2.xaml
    /// </summary>
    public partial class PodaniRpdp2 : UserControl {
        public PodaniRpdp2() { InitializeComponent(); }
    }
}
