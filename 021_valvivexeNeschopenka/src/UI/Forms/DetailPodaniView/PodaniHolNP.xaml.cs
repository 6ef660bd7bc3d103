using System.Windows;
using System.Windows.Controls;

namespace valvivex.eNeschopenka.UI.Forms.DetailPodaniView
{
	/// <summary>
	/// Interaction logic for PodaniHolNP.xaml
	/// </summary> 
	public partial class PodaniHolNp : UserControl
	{
		public PodaniHolNp()
		{
			InitializeComponent();
		}
	}
}
