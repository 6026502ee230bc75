/*
 * Code-behind for the threshold calculation view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.ThresholdCalculation
{
    /// <summary>
    /// ThresholdCalculationView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThresholdCalculationView : UserControl
    {

        public ThresholdCalculationView()
        {
            this.InitializeComponent();
        }

    }
}
