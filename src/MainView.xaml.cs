using System.Windows;

namespace DDTool.UI
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        public MainView(MainViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;

            // Callback of close
            viewModel.CloseWindow = () => this.Close();
        }
    }
}
