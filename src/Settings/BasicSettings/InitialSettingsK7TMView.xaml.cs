/*
 * Code-behind for a user control that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// InitialSettingsK7TMView.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialSettingsK7TMView : UserControl
    {
        public InitialSettingsK7TMView()
        {
            InitializeComponent();
        }
    }
}
