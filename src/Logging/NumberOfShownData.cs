/*
 * Lists the choices for how many data entries to show, where each member's value is the count
 * itself: 0, 30, 50, 100, or int.MaxValue for all. Display names come from resource entries named
 * after the members, and the enum is converted through EnumDisplayTypeConverter.
 */
using DDTool.Domain.Common;
using System.ComponentModel;

namespace DDTool.UI.Logging
{
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    internal enum NumberOfShownData
    {
        [System.ComponentModel.DataAnnotations.Display(Name = nameof(Properties.Resources._0), ResourceType = typeof(Properties.Resources))]
        _0 = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = nameof(Properties.Resources._30), ResourceType = typeof(Properties.Resources))]
        _30 = 30,

        [System.ComponentModel.DataAnnotations.Display(Name = nameof(Properties.Resources._50), ResourceType = typeof(Properties.Resources))]
        _50 = 50,

        [System.ComponentModel.DataAnnotations.Display(Name = nameof(Properties.Resources._100), ResourceType = typeof(Properties.Resources))]
        _100 = 100,

        /// <summary>
        /// int.MaxValue makes All at least as large as any int count, so it works as an upper limit
        /// without a special case.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = nameof(Properties.Resources.All), ResourceType = typeof(Properties.Resources))]
        All = int.MaxValue,
    }
}
