/*
 * Code-behind whose only work is loading its XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Menu;

public partial class SoftwareInformationView : UserControl
{
	public SoftwareInformationView()
	{
		InitializeComponent();
	}
}
