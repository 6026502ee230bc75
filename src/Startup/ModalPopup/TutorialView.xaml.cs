/*
 * Code-behind for the tutorial popup; it loads its XAML and nothing else.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Startup.ModalPopup
{
    /// <summary>
    /// TutrialView.xaml の相互作用ロジック
    /// </summary>
    public partial class TutorialView : UserControl
    {
        public TutorialView()
        {
            InitializeComponent();
        }
    }
}
