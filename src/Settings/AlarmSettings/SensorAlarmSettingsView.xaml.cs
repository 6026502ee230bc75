/*
 * Code-behind for the sensor alarm page: on Loaded it casts DataContext to its view model and
 * calls Initialize, and on Unloaded it calls UnloadPage.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// Interaction logic for SensorAlarmSettingsView.xaml
    /// </summary>
    public partial class SensorAlarmSettingsView : UserControl
    {
        private SensorAlarmSettingsViewModel viewModel;

        public SensorAlarmSettingsView()
        {
            InitializeComponent();
        }

        private void SensorAlarmSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            // A null DataContext leaves viewModel null, so neither call runs; a DataContext of
            // another type throws here.
            viewModel = (SensorAlarmSettingsViewModel)DataContext;
            viewModel?.Initialize();
        }

        private void SensorAlarmSettingsView_Unloaded(object sender, RoutedEventArgs e)
        {
            viewModel?.UnloadPage();
        }
    }
}
