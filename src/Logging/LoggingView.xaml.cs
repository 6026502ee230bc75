/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
namespace DDTool.UI.Logging
{
    public partial class LoggingView : System.Windows.Controls.UserControl
    {
        public LoggingView()
        {
            InitializeComponent();
        }
    }
}
