/*
 * Lists this model's basic settings pages. Communication and initial settings use the same
 * resource names as the other variants, while the page with value 2 is a sensor setting page. Its
 * Display name is a fixed English string with no resource type, so it is not taken from the
 * resources.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// 基本設定の画面リスト
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum BasicSettingsPagesK6pm
    {
        [Display(Name = nameof(Application.Properties.Resources.CommunicationSettings), ResourceType = typeof(Application.Properties.Resources))]
        Communication = 0,

        [Display(Name = nameof(Application.Properties.Resources.InitialSettings), ResourceType = typeof(Application.Properties.Resources))]
        Initial = 1,

        [Display(Name = "Sensor Setting")]
        SensorSetting = 2,
    }
}
