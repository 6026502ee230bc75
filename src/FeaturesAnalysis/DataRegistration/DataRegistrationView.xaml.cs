/*
 * Code-behind for a WPF user control; its constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.FeaturesAnalysis.DataRegistration
{
    public partial class DataRegistrationView : UserControl
    {
        public DataRegistrationView()
        {
            InitializeComponent();
        }
    }
}
