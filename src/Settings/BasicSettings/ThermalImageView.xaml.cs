/*
 * Code-behind for a thermal image control. It passes pointer movement over the image to its
 * ThermalImageViewModel for tooltip display and keeps the colour scale bounds in order when either
 * text box loses focus. The view model is fetched again from DataContext whenever the cached field
 * is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Settings.BasicSettings {
    /// <summary>
    /// ThermalImageView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThermalImageView : UserControl {
        private ThermalImageViewModel? thermalImageViewModel;
        public ThermalImageView() {
            InitializeComponent();
            // If DataContext is still null here, the field stays null and each handler reads it
            // again; a context of any other type throws InvalidCastException.
            thermalImageViewModel = (ThermalImageViewModel)DataContext;
        }

        private void ThImageObject_MouseLeave(object sender, MouseEventArgs e) {
            if(thermalImageViewModel == null) {
                thermalImageViewModel = (ThermalImageViewModel)DataContext;
            }
            thermalImageViewModel.HideThImageToolTip();
        }

        private void ThImageObject_MouseMove(object sender, MouseEventArgs e) {
            if(thermalImageViewModel == null) {
                thermalImageViewModel = (ThermalImageViewModel)DataContext;
            }
            Point point = e.GetPosition(ThImageObject);
            // Passes the pointer position relative to the image together with the image's set
            // Width and Height.
            thermalImageViewModel.SetThImageToolTip(point, ThImageObject.Width, ThImageObject.Height);
        }

        private void UpperTextBox_LostFocus(object sender, RoutedEventArgs e) {
            if(thermalImageViewModel == null) {
                thermalImageViewModel = (ThermalImageViewModel)DataContext;
            }
            // An upper bound entered below the lower one is raised to match it, so upper 20 with
            // lower 30 becomes 30; the lower box clamps the opposite way.
            if(thermalImageViewModel.ColorScaleUpper < thermalImageViewModel.ColorScaleLower) {
                thermalImageViewModel.ColorScaleUpper = thermalImageViewModel.ColorScaleLower;
            }
        }

        private void LowerTextBox_LostFocus(object sender, RoutedEventArgs e) {
            if(thermalImageViewModel == null) {
                thermalImageViewModel = (ThermalImageViewModel)DataContext;
            }
            if(thermalImageViewModel.ColorScaleLower > thermalImageViewModel.ColorScaleUpper) {
                thermalImageViewModel.ColorScaleLower = thermalImageViewModel.ColorScaleUpper;
            }
        }
    }
}
