/*
 * Code-behind for the sensor settings control: when loaded, it takes its DataContext as a
 * SettingSensorViewModel and starts that view model's load sequence.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace DDTool.UI.Settings.BasicSettings {
    /// <summary>
    /// SettingSensorView.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingSensorView : UserControl {
        SettingSensorViewModel viewModel;
        public SettingSensorView() {
            InitializeComponent();
        }

        private void SettingSensorView_Loaded(object sender, RoutedEventArgs e) {

            viewModel = DataContext as SettingSensorViewModel;
            // A null DataContext, or one of another type, skips the call.
            viewModel?.Onloaded();
        }
    }
}
