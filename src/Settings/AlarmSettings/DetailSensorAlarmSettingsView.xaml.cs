/*
 * Code-behind that hands the page's lifetime to its view model: on Loaded it takes the view model
 * from DataContext and calls Initialize, and on Unloaded it calls UnloadPage.
 */
using DDTool.UI.Settings.AlarmSettings;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// Interaction logic for DetailSensorAlarmSettingsView.xaml
    /// </summary>
    public partial class DetailSensorAlarmSettingsView : UserControl
    {
        private DetailSensorAlarmSettingsViewModel viewModel;

        public DetailSensorAlarmSettingsView()
        {
            InitializeComponent();
        }

        private void DetailSensorAlarmSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            // A direct cast throws if DataContext is some other type; a null DataContext yields
            // null, which the null-conditional calls then skip.
            viewModel = (DetailSensorAlarmSettingsViewModel)DataContext;
            viewModel?.Initialize();
        }

        private void DetailSensorAlarmSettingsView_Unloaded(object sender, RoutedEventArgs e)
        {
            viewModel?.UnloadPage();
        }
    }
}
