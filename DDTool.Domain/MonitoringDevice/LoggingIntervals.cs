/*
 * Lists the logging intervals of each device family, one enum per family, with display names taken
 * from the Resources strings and EnumDisplayTypeConverter as each enum's type converter. Member
 * names recur across the enums, but their numeric values follow declaration order within each
 * enum, so equal names need not share values: One_Minute is 3 in K7ddLoggingIntervals, 1 in
 * K7tmLoggingIntervals and K6cmLoggingIntervals, and 0 in K7geLoggingIntervals and
 * K6pmLoggingIntervals.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using DDTool.Domain.Common;
using DDTool.Domain.Properties;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// The logging intervals a K7DD offers.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7ddLoggingIntervals
    {
        /// <summary>
        /// As the first member, Five_Seconds is 0 and the default value of the enum; inserting a
        /// member above another shifts the value of every member after it.
        /// </summary>
        [Display(Name = nameof(Resources.FiveSeconds), ResourceType = typeof(Resources))]
        Five_Seconds,

        [Display(Name = nameof(Resources.TenSeconds), ResourceType = typeof(Resources))]
        Ten_Seconds,

        [Display(Name = nameof(Resources.ThirtySeconds), ResourceType = typeof(Resources))]
        Thirty_Seconds,

        [Display(Name = nameof(Resources.OneMinute), ResourceType = typeof(Resources))]
        One_Minute,
    }

    /// <summary>
    /// The logging intervals a K7TM offers.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7tmLoggingIntervals
    {
        /// <summary>
        /// Five_Seconds is 0, the default, so a new K7tm holds it in LoggingInterval until another
        /// interval is set.
        /// </summary>
        [Display(Name = nameof(Resources.FiveSeconds), ResourceType = typeof(Resources))]
        Five_Seconds,

        [Display(Name = nameof(Resources.OneMinute), ResourceType = typeof(Resources))]
        One_Minute,

        [Display(Name = nameof(Resources.TenMinutes), ResourceType = typeof(Resources))]
        Ten_Minutes,

        [Display(Name = nameof(Resources.ThirtyMinutes), ResourceType = typeof(Resources))]
        Thirty_Minutes,

        [Display(Name = nameof(Resources.OneHour), ResourceType = typeof(Resources))]
        One_hour,
    }

    /// <summary>
    /// The logging intervals a K7GE offers.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K7geLoggingIntervals
    {
        /// <summary>
        /// The K7GE list matches the K6PM list member for member, so the values of the two enums
        /// line up, from One_Minute at 0 to Six_hours at 4.
        /// </summary>
        [Display(Name = nameof(Resources.OneMinute), ResourceType = typeof(Resources))]
        One_Minute,

        [Display(Name = nameof(Resources.TenMinutes), ResourceType = typeof(Resources))]
        Ten_Minutes,

        [Display(Name = nameof(Resources.ThirtyMinutes), ResourceType = typeof(Resources))]
        Thirty_Minutes,

        [Display(Name = nameof(Resources.OneHour), ResourceType = typeof(Resources))]
        One_hour,

        [Display(Name = nameof(Resources.SixHours), ResourceType = typeof(Resources))]
        Six_hours,
    }

    /// <summary>
    /// The logging intervals a K6PM offers.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K6pmLoggingIntervals
    {
        [Display(Name = nameof(Resources.OneMinute), ResourceType = typeof(Resources))]
        One_Minute,

        [Display(Name = nameof(Resources.TenMinutes), ResourceType = typeof(Resources))]
        Ten_Minutes,

        [Display(Name = nameof(Resources.ThirtyMinutes), ResourceType = typeof(Resources))]
        Thirty_Minutes,

        [Display(Name = nameof(Resources.OneHour), ResourceType = typeof(Resources))]
        One_hour,

        [Display(Name = nameof(Resources.SixHours), ResourceType = typeof(Resources))]
        Six_hours,
    }

    /// <summary>
    /// The logging intervals a K6CM offers.
    /// </summary>
    [TypeConverter(typeof(EnumDisplayTypeConverter))]
    public enum K6cmLoggingIntervals
    {
        /// <summary>
        /// The K6CM list shares Five_Seconds (0) and One_Minute (1) with the K7TM list but has no
        /// Thirty_Minutes, so One_hour is 3 here and 4 in K7tmLoggingIntervals.
        /// </summary>
        [Display(Name = nameof(Resources.FiveSeconds), ResourceType = typeof(Resources))]
        Five_Seconds,

        [Display(Name = nameof(Resources.OneMinute), ResourceType = typeof(Resources))]
        One_Minute,

        [Display(Name = nameof(Resources.TenMinutes), ResourceType = typeof(Resources))]
        Ten_Minutes,

        [Display(Name = nameof(Resources.OneHour), ResourceType = typeof(Resources))]
        One_hour,
    }
}
