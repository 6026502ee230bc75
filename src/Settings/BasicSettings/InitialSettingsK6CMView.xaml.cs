/*
 * Code-behind of the K6CM initial settings view; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK6CMView.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialSettingsK6CMView : UserControl
    {
        public InitialSettingsK6CMView()
        {
            InitializeComponent();
        }
    }
}
