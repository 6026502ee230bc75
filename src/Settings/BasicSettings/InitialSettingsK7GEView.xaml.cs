/*
 * WPF code-behind for the K7GE initial settings view; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK7GEView.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialSettingsK7GEView : UserControl
    {
        public InitialSettingsK7GEView()
        {
            InitializeComponent();
        }
    }
}
