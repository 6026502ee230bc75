/*
 * WPF code-behind for the K6PM initial settings view; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK6PMView.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialSettingsK6PMView : UserControl
    {
        public InitialSettingsK6PMView()
        {
            InitializeComponent();
        }
    }
}
