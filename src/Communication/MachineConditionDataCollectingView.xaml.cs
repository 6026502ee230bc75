/*
 * Code-behind that only loads the matching XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// Interaction logic for MachineConditionDataCollectingView.xaml
    /// </summary>
    public partial class MachineConditionDataCollectingView : UserControl
    {
        public MachineConditionDataCollectingView()
        {
            InitializeComponent();
        }
    }
}
