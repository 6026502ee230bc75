/*
 * WPF code-behind for the K7DD initial settings view; its constructor only loads the XAML-defined
 * layout through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK7DDView.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialSettingsK7DDView : UserControl
    {
        public InitialSettingsK7DDView()
        {
            InitializeComponent();
        }
    }
}
