/*
 * Code-behind for the features selection view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.FeaturesSelection
{
    /// <summary>
    /// FeaturesSelectionView.xaml の相互作用ロジック
    /// </summary>
    public partial class FeaturesSelectionView : UserControl
    {
        public FeaturesSelectionView()
        {
            this.InitializeComponent();
        }

    }
}
