/*
 * Code-behind for the add-machine popup control, whose constructor only loads the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Home.ModalPopup
{
    /// <summary>
    ///     MachineDeviceAddView.xaml の相互作用ロジック
    /// </summary>
    public partial class MachineDeviceAddView : UserControl
    {
        public MachineDeviceAddView()
        {
            InitializeComponent();
        }
    }
}
