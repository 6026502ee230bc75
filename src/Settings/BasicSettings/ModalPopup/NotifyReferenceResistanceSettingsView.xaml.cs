/*
 * Code-behind for the reference resistance notice view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// NotifyReferenceResistanceSettingsView.xaml の相互作用ロジック
    /// </summary>
    public partial class NotifyReferenceResistanceSettingsView : UserControl
    {
        public NotifyReferenceResistanceSettingsView()
        {
            InitializeComponent();
        }
    }
}
