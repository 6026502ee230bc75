/*
 * Lists the pages for changing analysis conditions, in order: data registration, features
 * selection and threshold calculation. Each member's display name is the resource entry named in
 * its Display attribute. The enum is converted through EnumDisplayTypeConverter.
 */
using DDTool.Domain.Common;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace DDTool.UI.FeaturesAnalysis
{
    /// <summary>
    /// 分析条件変更画面種別
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum AnalysisPages
    {
        [Display(Name = nameof(Application.Properties.Resources.DataRegistration), ResourceType = typeof(Application.Properties.Resources))]
        DataRegistration = 0,

        [Display(Name = nameof(Application.Properties.Resources.FeaturesSelection), ResourceType = typeof(Application.Properties.Resources))]
        FeaturesSelection = 1,

        [Display(Name = nameof(Application.Properties.Resources.ThresholdCalculation), ResourceType = typeof(Application.Properties.Resources))]
        ThresholdCalculation = 2,
    }
}
