/*
 * Code-behind for a user control whose Loaded handler calls Onloaded on its DataContext when that
 * is a DetailSettingSensorViewModel, and does nothing for any other DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    /// <summary>
    /// DetailSettingSensorView.xaml の相互作用ロジック
    /// </summary>
    public partial class DetailSettingSensorView : UserControl
    {
        public DetailSettingSensorView()
        {
            InitializeComponent();
        }


        private void DetailSettingSensorView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is DetailSettingSensorViewModel viewModel)
            {
                viewModel.Onloaded();
            }
        }

    }
}
