/*
 * Code-behind for the K7 communication settings view; its constructor only loads the XAML layout
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// CommunicationSettingsK7View.xaml の相互作用ロジック
    /// </summary>
    public partial class CommunicationSettingsK7View : UserControl
    {
        public CommunicationSettingsK7View()
        {
            InitializeComponent();
        }
    }
}
