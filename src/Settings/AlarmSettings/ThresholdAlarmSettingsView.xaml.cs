/*
 * Code-behind that, on Loaded, takes the DataContext as a ThresholdAlarmSettingsViewModel and
 * initializes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// ThresholdAlarmSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThresholdAlarmSettingsView : UserControl
    {
        private ThresholdAlarmSettingsViewModel? viewModel;

        public ThresholdAlarmSettingsView()
        {
            InitializeComponent();
        }

        private void ThresholdAlarmSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type makes this cast throw; a null DataContext skips
            // Initialize.
            viewModel = (ThresholdAlarmSettingsViewModel?)this.DataContext;

            viewModel?.Initialize();
        }

    }
}
