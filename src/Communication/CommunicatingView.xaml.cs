/*
 * Code-behind for the communicating popup view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication;
/// <summary>
/// CommunicatingView.xaml の相互作用ロジック
/// </summary>
public partial class CommunicatingView : UserControl
{
    public CommunicatingView()
    {
        InitializeComponent();
    }
}
