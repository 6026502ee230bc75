/*
 * Wraps one feature for a pick list, with a picked flag and a flag for whether picking may change,
 * and both raise change notifications. When alarm thresholds are given, their warning and critical
 * levels are exposed as text with a fixed number of decimals; without thresholds both texts are
 * empty.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;

namespace DDTool.UI.FeaturesPicking;

/// <summary>
/// 特徴量選択オブジェクト
/// </summary>
internal class FeaturesPickingItem : PropertyChangeNotifier
{
    private readonly AlarmThresholds? alarmThresholds;
    /// <summary>
    /// Precision for the "N" format used by both threshold texts; for example 2 turns 1234.5 into
    /// "1,234.50" under a culture that uses commas and points, and the default 0 rounds to a whole
    /// number.
    /// </summary>
    private readonly int decimalPlace;

    private bool isPicked = false;
    /// <summary>
    /// 選択フラグ
    /// </summary>
    public bool IsPicked
    {
        get => isPicked;
        set => SetProperty(ref isPicked, value);
    }

    private bool canBePicked = true;
    /// <summary>
    /// 選択状態を変更可能か
    /// </summary>
    public bool CanBePicked
    {
        get => canBePicked;
        set => SetProperty(ref canBePicked, value);
    }

    /// <summary>
    /// 特徴量インスタンス
    /// </summary>
    public IFeatures Features { get; }

    /// <summary>
    /// 警報判定しきい値（警報）の表示文字列
    /// </summary>
    public string WarningLevelText
        => alarmThresholds?.WarningLevel.ToString($"N{this.decimalPlace}") ?? string.Empty;

    /// <summary>
    /// 警報判定しきい値（異常）の表示文字列
    /// </summary>
    public string CriticalLevelText
        => alarmThresholds?.CriticalLevel.ToString($"N{this.decimalPlace}") ?? string.Empty;

    /// <summary>
    /// インスタンスを初期化します。
    /// </summary>
    /// <param name="features">特徴量</param>
    /// <param name="alarmThresholds">アラーム閾値[Nullable=true]</param>
    /// <param name="decimalPlace">小数点桁数[Nullable=true]</param>
    internal FeaturesPickingItem(IFeatures features, AlarmThresholds? alarmThresholds = null, int decimalPlace = 0)
    {
        this.Features = features;
        this.alarmThresholds = alarmThresholds;
        this.decimalPlace = decimalPlace;
    }
}
