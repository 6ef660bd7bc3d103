/*
 * Code-behind for a WPF user control with no logic of its own beyond building the visual tree
 * declared in its XAML.
 */
using valvivex.lib.Base.IsddContext;
using valvivex.lib.Base.IsddEnvelope;
using valvivex.lib.Base.IsdsDataType;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    /// <summary>
    /// Interaction logic for PTDPN.xaml
    /// </summary>
    public partial class PTDPN : UserControl
    {
        public PTDPN()
        {
            // Must run in the constructor so the XAML-defined elements exist before the control is
            // shown.
            InitializeComponent();
        }

    }
}
