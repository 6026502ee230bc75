/*
 * Lists this model's basic settings pages: communication and initial settings, then reference
 * resistance settings as value 2 in place of trigger settings. All three names come from
 * application resource entries, and the enum is converted through EnumDisplayTypeConverter like
 * the other page lists.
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
    public enum BasicSettingsPagesK7TM
    {
        [Display(Name = nameof(Application.Properties.Resources.CommunicationSettings), ResourceType = typeof(Application.Properties.Resources))]
        Communication = 0,

        [Display(Name = nameof(Application.Properties.Resources.InitialSettings), ResourceType = typeof(Application.Properties.Resources))]
        Initial = 1,

        [Display(Name = nameof(Application.Properties.Resources.ReferenceResistanceSettings), ResourceType = typeof(Application.Properties.Resources))]
        ReferenceResistance = 2,
    }
}
