/*
 * Code-behind for the K6 communication settings view; it only loads the layout defined in XAML.
 */
namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// CommunicationSettingsK6View.xaml の相互作用ロジック
    /// </summary>
    public partial class CommunicationSettingsK6View : System.Windows.Controls.UserControl
    {
        public CommunicationSettingsK6View()
        {
            InitializeComponent();
        }
    }
}
