/*
 * Code-behind for the project creation popup; it only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Startup.ModalPopup
{
    /// <summary>
    /// CreateProjectView.xaml の相互作用ロジック
    /// </summary>
    public partial class ProjectCreationView : UserControl
    {
        public ProjectCreationView()
        {
            InitializeComponent();
        }
    }
}
