/*
 * Code-behind for the device status error popup view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// DeviceStatusErrorView.xaml の相互作用ロジック
    /// </summary>
    public partial class DeviceStatusErrorView : UserControl
    {
        public DeviceStatusErrorView()
        {
            InitializeComponent();
        }
    }
}
