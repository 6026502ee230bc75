/*
 * Code-behind for the Modbus command view. Once the view is loaded, it gives its view model a
 * FocusCommand that makes the view focusable and moves focus to it. The view model runs this
 * command after each send.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// ModbusOptionalCommandView.xaml の相互作用ロジック
    /// </summary>
    public partial class ModbusOptionalCommandView : UserControl
    {
        /// <summary>
        /// InitializeComponent. 
        /// </summary>
        public ModbusOptionalCommandView()
        {
            InitializeComponent();

            // DataContext is read at load time; if it is not a ModbusOptionalCommandViewModel, no
            // FocusCommand is set.
            Loaded += (s, e) =>
            {
                if (DataContext is ModbusOptionalCommandViewModel viewModel)
                {
                    viewModel.FocusCommand = new DelegateCommand(() => ExecuteFocus(), () => true);
                }
            };
        }

        /// <summary>
        /// Focusを任意の位置に移動する
        /// </summary>
        private void ExecuteFocus()
        {
            Focusable = true;
            Focus();
        }
    }
}
