/*
 * Trims logged series before they are shown on a chart. GetLimitedData keeps only the newest
 * limitedShownDataCount items while logging runs and keeps every item otherwise. GetValidData uses
 * the same limit to choose a start time. It then walks timeStampIndexes backwards from the end,
 * looking each one up in timeStamps and pairing it with the value at the same position. It stops
 * at the first time earlier than the start time or at position 0, then reverses both lists so the
 * oldest pair comes first. Neither method changes its inputs; each returns new lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DDTool.UI.Logging.Chart
{
    internal static class ChartHelper
    {
        /// <summary>
        /// Shared by both methods: the largest number of items or time stamps kept when the limit
        /// applies.
        /// </summary>
        internal static readonly int limitedShownDataCount = 1000;

        /// <summary>
        /// 1000件制限が必要な場合は最新の1000件を返します。
        /// 1000件制限が不要な場合はすべて返します。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="isLogging">Whether logging runs: then the 1000 limit is needed.</param>
        /// <returns>
        /// 引数<paramref name="isLogging" />に応じた範囲のデータを含む<see cref="ICollection{T}"/>オブジェクト。
        /// ただし、<paramref name="source" />が<c>null</c>の場合は<c>null</c>。
        /// </returns>
        internal static ICollection<T>? GetLimitedData<T>(this IEnumerable<T>? source, bool isLogging)
        {
            // sourceがnullの場合はnullを返す
            if (source is null)
            {
                return null;
            }

            // 1000個制限が不要な場合はすべてのデータを返す
            if (!isLogging)
            {
                // source is known to be non-null here, so the ?. has no effect; ToList returns a
                // new list with every item.
                return source?.ToList();
            }

            // 表示周期が長い場合は有効なデータが1000個未満の場合もある。
            // その場合はいつのデータ量でも表示されるようにする。
            return source?.TakeLast(limitedShownDataCount).ToList();
        }

        /// <summary>
        /// Chartで扱う時間間隔と値の組から有効な部分だけを取得します。
        /// </summary>
        /// <typeparam name="T"><paramref name="values"/>の要素の型</typeparam>
        /// <param name="timeStamps">時系列でソート済みの時間</param>
        /// <param name="timeStampIndexes">ソート済みの<paramref name="values"/>に対する<paramref name="timeStamps"/>のインデックス</param>
        /// <param name="values"><paramref name="timeStamps"/>の<paramref name="timeStampIndexes"/>に対応するデータ</param>
        /// <param name="needLimited">1000個制限するかが必要かどうか</param>
        /// <returns>
        /// 有効な時間、値の組
        /// ただし、<paramref name="timeStamps" />、<paramref name="timeStampIndexes"/>、<paramref name="values"/>のいずれかが
        /// <c>null</c>、空の場合は<c>(null, null)</c>。
        /// </returns>
        internal static (ICollection<DateTime>? validTimeStamps, ICollection<T>? validValues) GetValidData<T>(this IList<DateTime>? timeStamps, IEnumerable<int>? timeStampIndexes, IEnumerable<T>? values, bool needLimited)
        {
            // いずれかのデータがnull、もしくは空の場合は(null, null)を返す
            if (timeStamps is null
                || timeStampIndexes is null
                || values is null
                || !timeStamps.Any()
                || !timeStampIndexes.Any()
                || !values.Any())
            {
                return (null, null);
            }

            // Start of the shown window. For example, with 1500 sorted time stamps and needLimited
            // true, TakeLast(1000).First() is timeStamps[500]. With 800 time stamps it is
            // timeStamps[0], so a short series is kept whole.
            var beginTime = needLimited ? timeStamps.TakeLast(limitedShownDataCount).First() : timeStamps.First();

            // Chartは最終に設定された値が最新のデータである必要がある
            var index = timeStampIndexes.Count() - 1;

            // Filled newest-first during the backward walk and reversed at the end.
            var resultTimeStamps = new List<DateTime>();
            var resultValues = new List<T>();

            while (true)
            {
                // Each index must point inside timeStamps, and values must have at least as many
                // elements as timeStampIndexes, or ElementAt and the indexer throw. ElementAt on a
                // non-list enumerable rescans it on every step.
                var timeStampIndex = timeStampIndexes.ElementAt(index);
                var timeStamp = timeStamps[timeStampIndex];

                // 範囲外になったらすべてのデータを取得したので抜ける
                if (beginTime > timeStamp)
                {
                    // Earlier positions in timeStampIndexes are taken to hold earlier times, so
                    // once one falls before beginTime the rest would too.
                    break;
                }

                resultTimeStamps.Add(timeStamp);
                resultValues.Add(values.ElementAt(index));

                // インデックスが0になったらすべてのデータを取得したので抜ける
                // なお、0までのデータは必ず取得する
                if (index <= 0)
                {
                    // Example: timeStamps t0..t4, timeStampIndexes [1, 3, 4], needLimited false.
                    // beginTime is t0, and the walk adds t4, t3 and t1 and stops here at position
                    // 0.
                    break;
                }

                index--;
            }

            // データの作成順序が逆だったので変換する
            resultTimeStamps.Reverse();
            // Both lists are reversed together so the pairs stay aligned. The last element is then
            // the newest, which the chart needs; the example above gives [t1, t3, t4].
            resultValues.Reverse();

            return (resultTimeStamps, resultValues);
        }
    }
}
