/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
    public partial class ZPNPUS : UserControl
    {

        public ZPNPUS()
        {
            InitializeComponent();



        }

    }
}
