/*
 * Code-behind for the analysis finish confirmation popup view; it only loads its XAML layout.
 */
using DDTool.UI.Common.PopupWindow;
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ModalPopup
{
    /// <summary>
    /// AnalysisFinishConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class AnalysisFinishConfirmationView : UserControl
    {
        public AnalysisFinishConfirmationView()
        {
            this.InitializeComponent();
        }
    }
}
