/*
 * Code-behind for the alarm settings screen: a WPF user control whose constructor only loads its
 * XAML layout.
 */
using DDTool.Application.Project;
using DDTool.Domain.Communication;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Settings.AlarmSettings;
using DDTool.UI.Settings.BasicSettings;
using System.Windows.Controls;

namespace DDTool.UI.Settings.AlarmSettings;

public partial class AlarmSettingsView : UserControl
{
    public AlarmSettingsView()
    {
        InitializeComponent();
    }
}
