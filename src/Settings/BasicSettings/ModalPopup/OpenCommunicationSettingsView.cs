/*
 * Code-behind for the open-communication settings popup; it only loads its XAML layout through
 * InitializeComponent.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    public partial class OpenCommunicationSettingsView : UserControl
    {
        public OpenCommunicationSettingsView()
        {
            InitializeComponent();
        }
    }
}
