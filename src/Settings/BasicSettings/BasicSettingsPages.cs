/*
 * Lists the basic settings pages in order: communication, initial and trigger settings. Display
 * names come from resource entries. The values 0 to 2 match the per-model variants, which differ
 * only in which page has value 2.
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
    public enum BasicSettingsPages
    {
        [Display(Name = nameof(Application.Properties.Resources.CommunicationSettings), ResourceType = typeof(Application.Properties.Resources))]
        Communication = 0,

        [Display(Name = nameof(Application.Properties.Resources.InitialSettings), ResourceType = typeof(Application.Properties.Resources))]
        Initial = 1,

        [Display(Name = nameof(Application.Properties.Resources.TriggerSettings), ResourceType = typeof(Application.Properties.Resources))]
        Trigger = 2,
    }
}
