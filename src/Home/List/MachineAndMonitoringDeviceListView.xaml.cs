/*
 * Code-behind for the machine and monitoring device list control, which only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Home.List
{
    /// <summary>
    ///     MachineAndMonitoringDeviceListView.xaml の相互作用ロジック
    /// </summary>
    public partial class MachineAndMonitoringDeviceListView : UserControl
    {
        public MachineAndMonitoringDeviceListView()
        {
            InitializeComponent();
        }
    }
}
