/*
 * Lists the alarm settings pages. There is one page, and its display name comes from the
 * AlarmSettings resource entry.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.UI.Settings.AlarmSettings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmSettingsPages
    {
        [Display(Name = nameof(Application.Properties.Resources.AlarmSettings), ResourceType = typeof(Application.Properties.Resources))]
        AlarmSettings = 0,
    }
}
