using System.Windows.Controls;

namespace JalraRia.SybeRel.MassiveLods.View
{
	/// <summary>
	/// Interaction logic for MainControl.xaml
	/// </summary>
	public partial class MainControl : UserControl
	{
		public MainControl()
		{
			InitializeComponent();
		}
	}
}
