/*
 * Code-behind for a WPF user control that shows a digital maintenance log item; its constructor
 * only loads the component defined in XAML.
 */
using System.Windows.Controls;

namespace DDTool.UI.DigitalMaintenanceLog;

/// <summary>
/// デジタル保全履歴アイテムビューを提供する。
/// </summary>
public partial class DigitalMaintenanceLogView : UserControl
{
    /// <summary>
    /// ビューのインスタンスを初期化する。
    /// </summary>
    public DigitalMaintenanceLogView()
    {
        this.InitializeComponent();
    }
}
