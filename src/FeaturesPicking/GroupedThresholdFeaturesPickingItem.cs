/*
 * Groups feature pick items that show alarm thresholds, under a name and an optional ID. The
 * constructor pairs features, thresholds and decimal places by index, so the i-th threshold and
 * the i-th precision belong to the i-th feature. CounterText starts empty and is set from outside.
 */
using System.Collections.ObjectModel;
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.FeaturesPicking
{
    /// <summary>
    /// 特徴量選択オブジェクトのグループ化オブジェクト
    /// </summary>
    internal class GroupedThresholdFeaturesPickingItem
        : PropertyChangeNotifier
    {
        /// <summary>
        /// ID
        /// </summary>
        public Guid? Id { get; }

        /// <summary>
        /// グループ名称
        /// </summary>
        public string GroupeName { get; }

        /// <summary>
        /// グループ要素
        /// </summary>
        public ObservableCollection<FeaturesPickingItem> GroupeItems { get; }

        private string counterText = string.Empty;
        /// <summary>
        /// 選択された特徴量の数の文字列
        /// </summary>
        public string CounterText
        {
            get => this.counterText;
            set => SetProperty(ref this.counterText, value);
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="groupeName">グループ名称</param>
        /// <param name="features">特徴量</param>
        /// <param name="alarmThresholds">警報閾値</param>
        /// <param name="decimalPlaces">小数点桁数</param>
        internal GroupedThresholdFeaturesPickingItem(Guid? id, string groupeName, IEnumerable<IFeatures> features, IEnumerable<AlarmThresholds> alarmThresholds, IEnumerable<int> decimalPlaces)
        {
            // Null is allowed and is kept as given.
            this.Id = id;
            this.GroupeName = groupeName;

            ObservableCollection<FeaturesPickingItem> collection = [];

            // The loop runs over features only. Thresholds and decimal places need at least as
            // many elements, or ElementAt throws ArgumentOutOfRangeException, and any extra
            // elements are ignored.
            for (int i = 0; i < features.Count(); i++)
            {
                // 警報閾値要素あり
                collection.Add(new FeaturesPickingItem(features.ElementAt(i), alarmThresholds.ElementAt(i), decimalPlaces.ElementAt(i)));
            }

            this.GroupeItems = collection;
        }
    }
}
