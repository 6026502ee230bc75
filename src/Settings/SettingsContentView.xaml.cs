/*
 * Code-behind for the settings content view; it only loads the layout defined in XAML.
 */
using DDTool.UI.Settings.BasicSettings;

namespace DDTool.UI.Settings
{
    /// <summary>
    /// SettingsContentView.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsContentView : System.Windows.Controls.UserControl
    {
        public SettingsContentView()
        {
            InitializeComponent();
        }
    }
}
