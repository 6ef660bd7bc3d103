using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView {
    /// <summary>
    /// Interaction logic for PodaniRpdp1.xaml
    /// </summary>
    public partial class PodaniRpdp1 : UserControl {
        public PodaniRpdp1() { InitializeComponent(); }
    }
}
