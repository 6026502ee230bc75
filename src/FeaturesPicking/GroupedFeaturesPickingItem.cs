/*
 * Groups feature pick items under one name for display, with one item per feature in the order
 * given. The items carry no alarm thresholds, so their threshold texts stay empty; CounterText
 * starts empty and is filled in from outside through its notifying setter.
 */
using System.Collections.ObjectModel;
using DDTool.Domain.Analysis;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.FeaturesPicking;

/// <summary>
/// 特徴量選択オブジェクトのグループ化オブジェクト
/// </summary>
internal class GroupedFeaturesPickingItem
    : PropertyChangeNotifier
{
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
    /// <param name="groupeName">グループ名称</param>
    /// <param name="features">特徴量</param>
    internal GroupedFeaturesPickingItem(string groupeName, IEnumerable<Features> features)
    {
        this.GroupeName = groupeName;

        ObservableCollection<FeaturesPickingItem> collection = [];

        // Items keep the order of features, because Count() and ElementAt(i) read the sequence by
        // position.
        for (int i = 0; i < features.Count(); i++)
        {
            // 警報閾値要素なし
            collection.Add(new FeaturesPickingItem(features.ElementAt(i)));
        }

        this.GroupeItems = collection;
    }
}
