/*
 * Code-behind for the startup screen; InitializeComponent loads the XAML and it adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Startup
{
    /// <summary>
    /// StartupView.xaml の相互作用ロジック
    /// </summary>
    public partial class StartupView : UserControl
    {
        public StartupView()
        {
            InitializeComponent();
        }
    }
}
