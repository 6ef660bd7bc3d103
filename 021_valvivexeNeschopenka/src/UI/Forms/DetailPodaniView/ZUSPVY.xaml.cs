/*
 * Code-behind for a WPF user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    public partial class ZUSPVY : UserControl
    {

        public ZUSPVY()
        {
            InitializeComponent();

            


        }

    }
}
