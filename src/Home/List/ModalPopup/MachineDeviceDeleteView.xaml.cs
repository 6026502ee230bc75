/*
 * Code-behind for a WPF user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace DDTool.UI.Home.List.ModalPopup;

public partial class MachineDeviceDeleteView : UserControl
{
    public MachineDeviceDeleteView()
    {
        this.InitializeComponent();
    }
}
