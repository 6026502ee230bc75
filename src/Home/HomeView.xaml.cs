using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Home
{
  /// <summary>
  /// HomeView.xaml에 대한 상호 작용 논리
  /// </summary>
  public partial class HomeView : UserControl
  {
    public HomeView()
    {
      InitializeComponent();
    }

    private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if(DataContext is not HomeViewModel hvm)
        return;
      // Set only once, so later visibility changes keep the first factory; it needs the view's
      // resources, hence it is built here rather than in the view model.
      if (hvm.CreateSeparator is null)
      {
        hvm.CreateSeparator = () =>
        {
          return new Separator() { Style = FindResource("separatorStyle") as Style };
        };
        // The buttons may have been read before the factory was set: read them again.
        hvm.RaisePropertyChanged(nameof(hvm.DigitalMaintenanceLogButtonItems));
      }
    }
  }
}
