/*
 * Code-behind for the features analysis view; the constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using System.Windows.Controls;
using DDTool.UI.Common;
using DDTool.UI.Common.PageView;

namespace DDTool.UI.FeaturesAnalysis;

/// <summary>
/// FeaturesAnalysisView.xaml の相互作用ロジック
/// </summary>
public partial class FeaturesAnalysisView
    : UserControl
{
    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    public FeaturesAnalysisView()
    {
        this.InitializeComponent();
    }
}
