/*
 * Code-behind for a WPF user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesPicking;

public partial class FeaturesPickingView : UserControl
{
    public FeaturesPickingView()
    {
        this.InitializeComponent();
    }
}
