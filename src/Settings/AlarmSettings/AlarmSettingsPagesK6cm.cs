/*
 * Lists the alarm settings pages for this model: the alarm page and a detail page. The detail
 * member has no Display attribute, so it has no resource name.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.UI.Settings.AlarmSettings
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AlarmSettingsPagesK6cm
    {
        [Display(Name = nameof(Application.Properties.Resources.AlarmSettings), ResourceType = typeof(Application.Properties.Resources))]
        AlarmSettings = 0,

        DetailAlarmSettings = 1,
    }
}
