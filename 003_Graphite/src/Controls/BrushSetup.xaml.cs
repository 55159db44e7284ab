using System.Windows;
using System.Windows.Controls;

namespace Graphite.Controls
{
	/// <summary>
	/// Interaction logic for BrushSetup.xaml
	/// </summary>
	public partial class BrushSetup : UserControl
	{
		public BrushSetup()
		{
			// Loads the XAML layout; until then cbBrushSize and cbBrushColor stay null.
			this.InitializeComponent();
		}
	}
}
