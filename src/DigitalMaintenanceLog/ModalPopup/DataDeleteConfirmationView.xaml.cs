/*
 * Code-behind for a user control that only loads its XAML layout and holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.DigitalMaintenanceLog.ModalPopup;

/// <summary>
/// DataDeleteConfirmationView.xaml の相互作用ロジック
/// </summary>
public partial class DataDeleteConfirmationView : UserControl
{
  public DataDeleteConfirmationView()
  {
    InitializeComponent();
  }
}
