/*
 * Code-behind for the data change confirmation popup view; it only loads its XAML layout.
 */
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// DataChangeConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class DataChangeConfirmationView : UserControl
    {
        public DataChangeConfirmationView()
        {
            this.InitializeComponent();
        }
    }
}
