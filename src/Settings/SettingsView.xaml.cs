/*
 * Code-behind for the settings view; it only loads the layout defined in XAML.
 */
namespace DDTool.UI.Settings
{
    /// <summary>
    /// SettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsView : System.Windows.Controls.UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
