/*
 * Code-behind whose only work is loading its XAML layout through InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings.ModalPopup;

public partial class ResetMaxTempView : UserControl
{
	public ResetMaxTempView()
	{
		InitializeComponent();
	}
}
