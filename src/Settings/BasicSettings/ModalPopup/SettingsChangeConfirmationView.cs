/*
 * Code-behind for the settings-change confirmation popup; it only loads its XAML layout through
 * InitializeComponent.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    public partial class SettingsChangeConfirmationView : UserControl
    {
        public SettingsChangeConfirmationView()
        {
            InitializeComponent();
        }
    }
}
