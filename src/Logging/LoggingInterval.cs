/*
 * Turns each device model's logging-interval setting into a TimeSpan through ToTimeSpan extension
 * overloads, one for each interval enum type. Each overload is a single switch expression with no
 * shared state, so adding a value to one enum only affects its own overload. Any value not listed,
 * including an undefined number cast to the enum, gives TimeSpan.Zero instead of an exception. A
 * caller that divides by the result or schedules with it has to handle zero itself.
 */
using DDTool.Domain.MonitoringDevice;
using System;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// ロギング間隔の値とTimeSpanオブジェクトを相互変換します。
    /// </summary>
    internal static class LoggingInterval
    {
        #region K7DD ロギング間隔

        /// <summary>
        /// K7DDのロギング間隔の値をTimeSpanオブジェクトに変換します。
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        internal static TimeSpan ToTimeSpan(this K7ddLoggingIntervals loggingInterval)
        {
            // K7DD offers only second-to-minute steps: 5 s, 10 s, 30 s and 1 min. For example,
            // Thirty_Seconds gives 00:00:30 and an unlisted value gives 00:00:00.
            return loggingInterval switch
            {
                K7ddLoggingIntervals.Five_Seconds => TimeSpan.FromSeconds(5),
                K7ddLoggingIntervals.Ten_Seconds => TimeSpan.FromSeconds(10),
                K7ddLoggingIntervals.Thirty_Seconds => TimeSpan.FromSeconds(30),
                K7ddLoggingIntervals.One_Minute => TimeSpan.FromMinutes(1),
                // 設定が不正な場合は0秒を返します。
                _ => TimeSpan.Zero
            };
        }

        #endregion

        #region K6PM ロギング間隔

        /// <summary>
        /// K6PMのロギング間隔の値をTimeSpanオブジェクトに変換します。
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        internal static TimeSpan ToTimeSpan(this K6pmLoggingIntervals loggingInterval)
        {
            // K6PM has no second-based entries; its range runs from 1 min up to 6 h, and One_hour
            // gives 01:00:00.
            return loggingInterval switch
            {
                K6pmLoggingIntervals.One_Minute => TimeSpan.FromMinutes(1),
                K6pmLoggingIntervals.Ten_Minutes => TimeSpan.FromMinutes(10),
                K6pmLoggingIntervals.Thirty_Minutes => TimeSpan.FromMinutes(30),
                K6pmLoggingIntervals.One_hour => TimeSpan.FromHours(1),
                K6pmLoggingIntervals.Six_hours => TimeSpan.FromHours(6),
                // 設定が不正な場合は0秒を返します。
                _ => TimeSpan.Zero
            };
        }

        #endregion

        #region K7GE ロギング間隔

        /// <summary>
        /// K7GEのロギング間隔の値をTimeSpanオブジェクトに変換します。
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        internal static TimeSpan ToTimeSpan(this K7geLoggingIntervals loggingInterval)
        {
            // Maps the same set of steps as the K6PM overload, but through its own enum type, so
            // changing one mapping does not change the other.
            return loggingInterval switch
            {
                K7geLoggingIntervals.One_Minute => TimeSpan.FromMinutes(1),
                K7geLoggingIntervals.Ten_Minutes => TimeSpan.FromMinutes(10),
                K7geLoggingIntervals.Thirty_Minutes => TimeSpan.FromMinutes(30),
                K7geLoggingIntervals.One_hour => TimeSpan.FromHours(1),
                K7geLoggingIntervals.Six_hours => TimeSpan.FromHours(6),
                // 設定が不正な場合は0秒を返します。
                _ => TimeSpan.Zero
            };
        }

        #endregion

        #region K7TM ロギング間隔

        /// <summary>
        /// K7TMのロギング間隔の値をTimeSpanオブジェクトに変換します。
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns></returns>
        internal static TimeSpan ToTimeSpan(this K7tmLoggingIntervals loggingInterval)
        {
            // K7TM pairs a 5 s step with minute and hour steps; it has no 10 s, 30 s or 6 h entry.
            return loggingInterval switch
            {
                K7tmLoggingIntervals.Five_Seconds => TimeSpan.FromSeconds(5),
                K7tmLoggingIntervals.One_Minute => TimeSpan.FromMinutes(1),
                K7tmLoggingIntervals.Ten_Minutes => TimeSpan.FromMinutes(10),
                K7tmLoggingIntervals.Thirty_Minutes => TimeSpan.FromMinutes(30),
                K7tmLoggingIntervals.One_hour => TimeSpan.FromHours(1),
                // 設定が不正な場合は0秒を返します。
                _ => TimeSpan.Zero
            };
        }

        #endregion

        #region K6CM ロギング間隔

        /// <summary>
        /// K6CMのロギング間隔の値をTimeSpanオブジェクトに変換します。
        /// </summary>
        /// <param name="loggingInterval"></param>
        /// <returns><paramref name="loggingInterval"/>に対応したTimeSpanオブジェクト</returns>
        internal static TimeSpan ToTimeSpan(this K6cmLoggingIntervals loggingInterval)
        {
            // K6CM maps 5 s, 1 min, 10 min and 1 h; a 30 min step is not listed here, so it would
            // fall to TimeSpan.Zero.
            return loggingInterval switch
            {
                K6cmLoggingIntervals.Five_Seconds => TimeSpan.FromSeconds(5),
                K6cmLoggingIntervals.One_Minute => TimeSpan.FromMinutes(1),
                K6cmLoggingIntervals.Ten_Minutes => TimeSpan.FromMinutes(10),
                K6cmLoggingIntervals.One_hour => TimeSpan.FromHours(1),
                // 設定が不正な場合は0秒を返します。
                _ => TimeSpan.Zero
            };
        }

        #endregion
    }
}
