/*
 * Backs a popup where the user ticks features (measured quantities) from one of three sources:
 * every feature for a wiring method, the selected results of completed features analyses grouped
 * by abnormal condition, or a list of alarm settings. Each constructor fills the collections for
 * its source, sets the matching IsFrom flag and optionally pre-ticks items from earlier choices.
 * The OK command's can-execute check refreshes per-group counters, duplicate locks across groups,
 * the total count text and the optional pick limit. After OK, MemoryPickedFeatureAnalysisIndexes
 * writes the analysis picks back as indexes per condition Id, in the form the second constructor
 * reads to pre-tick them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.FeaturesPicking;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Common.Resources;
using DDTool.Application.Machine;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.Measurement;

namespace DDTool.UI.FeaturesPicking;
internal class FeaturesPickingViewModel : PopupViewModelBase
{
    /// <summary>
    /// Limit hook: returns false once the given picked features leave no room for more picks. The
    /// limit logic and the total count text run only when both this and countForLimit are supplied.
    /// </summary>
    private readonly Func<IEnumerable<IFeatures>, bool>? canPick;
    /// <summary>
    /// Returns the picked count and the allowed maximum for the given picks, shown as the total
    /// counter text.
    /// </summary>
    private readonly Func<IEnumerable<IFeatures>, (int PickedCount, int MaxCount)>? countForLimit;
    private DelegateCommand? uncheckAllCommand;
    private DelegateCommand? cancelCommand;
    private DelegateCommand? okCommand;

    /// <summary>
    /// Recomputed on each read. CanClickOk raises its change notification, so the view refreshes it
    /// whenever the OK state is evaluated.
    /// </summary>
    public string? TotalPickedCountText => GetTotalPickedCountText();

    /// <summary>
    /// Each constructor sets at most one of these flags. The methods below test them in this order
    /// to pick which collections to walk.
    /// </summary>
    public bool IsFromAllFeatures { get; }
    public bool IsFromFeaturesAnalysisResults { get; }
    public bool IsFromAlarmSettings { get; }

    /// <summary>
    /// The commands are created lazily on first access and then reused.
    /// </summary>
    public DelegateCommand UncheckAllCommand =>
        uncheckAllCommand ??= new DelegateCommand(
            () => OnUncheckAllClicked(), 
            () => true);
    public DelegateCommand CancelCommand =>
        cancelCommand ??= new DelegateCommand(
            () => OnCancelClicked(), 
            () => true);
    /// <summary>
    /// Its can-execute predicate also refreshes counters and pick limits; see CanClickOk.
    /// </summary>
    public DelegateCommand OkCommand =>
        okCommand ??= new DelegateCommand(
            () => OnOkClicked(),
            () => CanClickOk()); 

    /// <summary>
    /// For the all-features source, each of these three collections holds at most one group, and
    /// the methods read only the first.
    /// </summary>
    public ObservableCollection<GroupedFeaturesPickingItem> VoltageFeatures { get; } =
        new ObservableCollection<GroupedFeaturesPickingItem>();
    public ObservableCollection<GroupedFeaturesPickingItem> CurrentFeatures { get; } =
        new ObservableCollection<GroupedFeaturesPickingItem>();
    public ObservableCollection<GroupedFeaturesPickingItem> PowerAndFrequencyFeatures { get; } =
        new ObservableCollection<GroupedFeaturesPickingItem>();

    /// <summary>
    /// Holds one group per abnormal condition whose threshold calculation is complete. A group's Id
    /// is that condition's Id.
    /// </summary>
    public ObservableCollection<GroupedThresholdFeaturesPickingItem> ItemsByFeaturesAnalysisResults { get; } =
        new ObservableCollection<GroupedThresholdFeaturesPickingItem>();

    public ObservableCollection<GroupedThresholdFeaturesPickingItem> ItemsByAlarmSettings { get; } =
        new ObservableCollection<GroupedThresholdFeaturesPickingItem>();

    internal FeaturesPickingViewModel(
        WiringMethods wiringMethod,
        IEnumerable<IFeatures>? presetValues = null,
        Func<IEnumerable<IFeatures>, bool>? canPick = null,
        Func<IEnumerable<IFeatures>, (int PickedCount, int MaxCount)>? countForLimit = null)
    {
        // The flag is set before the collections are filled and preset. The delegates are stored
        // last, so no limit check runs during construction.
        IsFromAllFeatures = true;
        InitializeFromAllFeatures(wiringMethod);
        if (presetValues != null)
        {
            PresetAsAllFeatures(wiringMethod, presetValues);
        }
        this.canPick = canPick;
        this.countForLimit = countForLimit;
        RaisePropertyChanged();
    }

    internal FeaturesPickingViewModel(
        IEnumerable<AbnormalCondition> abnormalConditions,
        Dictionary<Guid, List<int>>? presetValueInfos = null,
        Func<IEnumerable<IFeatures>, bool>? canPick = null,
        Func<IEnumerable<IFeatures>, (int PickedCount, int MaxCount)>? countForLimit = null,
        Func<IFeatures, int>? decimalPlaceGetMethod = null)
    {
        // With no conditions the method returns here, leaving every flag false, all collections
        // empty and both delegates null. Counters and limits then do nothing, and UncheckAll has
        // no effect.
        if (!abnormalConditions.Any())
        {
            return;
        }
        IsFromFeaturesAnalysisResults = true;
        InitializeFromFeaturesAnalysisResults(abnormalConditions, decimalPlaceGetMethod);
        if (presetValueInfos != null)
        {
            // Preset keys are condition Ids, and the values are item indexes in the order that
            // MemoryPickedFeatureAnalysisIndexes recorded them.
            PresetAsFeaturesAnalysisResults(presetValueInfos);
        }
        this.canPick = canPick;
        this.countForLimit = countForLimit;
        RaisePropertyChanged();
    }

    internal FeaturesPickingViewModel(
        IEnumerable<AlarmInfo> infos,
        IEnumerable<IFeatures>? presetValues = null,
        Func<IFeatures, int>? decimalPlaceGetMethod = null)
    {
        IsFromAlarmSettings = true;
        // Creates a fresh collection before adding the single alarm-settings group, which has no
        // Id (null!).
        ItemsByAlarmSettings = new ObservableCollection<GroupedThresholdFeaturesPickingItem>();
        IEnumerable<IFeatures> features = infos.Select(x => x.Features);
        // Stays empty when no decimal-place method is given, so the group receives no per-feature
        // decimal places.
        var decimalPlaces = new List<int>();
        if (decimalPlaceGetMethod != null)
        {
            foreach (IFeatures feature in features)
            {
                decimalPlaces.Add(decimalPlaceGetMethod(feature));
            }
        }
        ItemsByAlarmSettings.Add(
            new GroupedThresholdFeaturesPickingItem(
                null!,
                ResourceManagers.GetApplicationString("AlarmSettings"),
                features, 
                infos.Select(x => x.AlarmThresholds),
                decimalPlaces));
        if (presetValues != null)
        {
            // Presets match on Symbol, not by position. The inner loop stops at the first matching
            // preset for each item.
            foreach (FeaturesPickingItem itemInGroup in ItemsByAlarmSettings.First().GroupeItems)
            {
                foreach (IFeatures presetValue in presetValues)
                {
                    if (itemInGroup.Features.Symbol == presetValue.Symbol)
                    {
                        itemInGroup.IsPicked = true;
                        break;
                    }
                }
            }
        }
        RaisePropertyChanged();
    }

    /// <summary>
    /// Returns every picked feature across all analysis groups in group order. It also replaces the
    /// dictionary on featuresPickingInfo with Id → indexes of the picked items. Example: a group
    /// with Id g and items [a, b, c] where b and c are ticked yields g → [1, 2] and adds b and c to
    /// the result.
    /// </summary>
    internal List<IFeatures> MemoryPickedFeatureAnalysisIndexes(FeaturesPickingInfo featuresPickingInfo)
    {
        if (featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId == null)
        {
            featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId = new Dictionary<Guid, List<int>>();
        }
        else
        {
            // Clearing the existing dictionary, rather than replacing it, keeps the same instance
            // on featuresPickingInfo.
            featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId.Clear();
        }
        var ret = new List<IFeatures>();
        foreach (GroupedThresholdFeaturesPickingItem item in ItemsByFeaturesAnalysisResults)
        {
            var indexes = new List<int>();
            for (var i = 0; i < item.GroupeItems.Count; i++)
            {
                if (item.GroupeItems[i].IsPicked)
                {
                    ret.Add(item.GroupeItems[i].Features);
                    indexes.Add(i);
                }
            }

            Guid abnormalId;
            if (item.Id.HasValue)
            {
                abnormalId = item.Id.GetValueOrDefault();
                // Groups with no picks, or with no Id, are left out of the dictionary but still
                // contribute nothing to the result. Dictionary.Add throws if two groups share an
                // Id.
                if (indexes.Any())
                {
                    featuresPickingInfo.PickedFeatureAnalysisIndexesWithAbnormalId.Add(abnormalId, indexes);
                }
            }
        }
        return ret;
    }

    private string? GetTotalPickedCountText()
    {
        if (canPick == null || countForLimit == null)
        {
            return null;
        }
        (int pickedCount, int maxCount) = countForLimit(this.GetPickedFeatures());
        // Example: 3 picked of an allowed 10 gives "(3/10)".
        return $"({pickedCount}/{maxCount})";
    }

    /// <summary>
    /// Flattens the ticked features of the active source, using only the first group of each
    /// all-features collection. A missing group contributes nothing.
    /// </summary>
    private List<IFeatures> GetPickedFeatures()
    {
        var ret = new List<IFeatures>();
        if (IsFromAllFeatures)
        {
            IEnumerable<IFeatures>? voltageFeatures = VoltageFeatures.FirstOrDefault()?.GroupeItems
                .Where(x => x.IsPicked).Select(x => x.Features);
            IEnumerable<IFeatures>? currentFeatures = CurrentFeatures.FirstOrDefault()?.GroupeItems
                .Where(x => x.IsPicked).Select(x => x.Features);
            IEnumerable<IFeatures>? otherFeaturues = PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems
                .Where(x => x.IsPicked).Select(x => x.Features);
            ret.AddRange(voltageFeatures ?? new List<IFeatures>());
            ret.AddRange(currentFeatures ?? new List<IFeatures>());
            ret.AddRange(otherFeaturues ?? new List<IFeatures>());
        }
        else if (IsFromFeaturesAnalysisResults)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in this.ItemsByFeaturesAnalysisResults)
            {
                ret.AddRange(item.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features));
            }
        }
        else if (IsFromAlarmSettings)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in this.ItemsByAlarmSettings)
            {
                ret.AddRange(item.GroupeItems.Where(x => x.IsPicked).Select(x => x.Features));
            }
        }
        return ret;
    }

    private void InitializeFromAllFeatures(WiringMethods wiringMethod)
    {
        // Non-delta wiring gets a voltage group and a power-and-frequency group before the current
        // group.
        if (wiringMethod != WiringMethods.Delta) // 検出項目の表示を「△結線」以外で変更するための分岐
        {
            this.VoltageFeatures.Add(
                new GroupedFeaturesPickingItem(ResourceManagers.GetDomainString("VoltageFeatures"),
                    K7ddFeaturesSource.GetVoltageFeatures(wiringMethod)));
            this.PowerAndFrequencyFeatures.Add(
                new GroupedFeaturesPickingItem(ResourceManagers.GetDomainString("PowerAndFrequencyFeatures"),
                    K7ddFeaturesSource.GetOtherFeatures(wiringMethod)));
        }

        this.CurrentFeatures.Add(
            new GroupedFeaturesPickingItem(ResourceManagers.GetDomainString("CurrentFeatures"),
                K7ddFeaturesSource.GetCurrentFeatures(wiringMethod)));
        // Delta wiring gets no voltage group. Its power-and-frequency collection holds only the
        // frequency feature, under the frequency-only label.
        if (wiringMethod == WiringMethods.Delta)
        {
            List<K7ddFeatures> powerAndFequencyFeatures = K7ddFeaturesSource.GetOtherFeatures(wiringMethod);
            this.PowerAndFrequencyFeatures.Add(
                new GroupedFeaturesPickingItem(ResourceManagers.GetDomainString("FrequencyFeatures"),
                    powerAndFequencyFeatures.Where(x => x.Symbol.Body == K7ddFeaturesSource.Frequency)));
        }
    }

    private void PresetAsAllFeatures(WiringMethods wiringMethod, IEnumerable<IFeatures> presetValues)
    {
        // Makes a copy because SetIsPicked removes matched presets from it as it goes.
        var targets = new List<IFeatures>(presetValues);
        // Voltage presets are applied only for three-phase three-wire and four-wire wiring. For
        // other wirings, any voltage group keeps its items unticked.
        if (wiringMethod == WiringMethods.ThreePhaseThreeWire ||
            wiringMethod == WiringMethods.ThreePhaseFourWire)
        {
            SetIsPicked(this.VoltageFeatures.FirstOrDefault()?.GroupeItems, targets);
        }
        SetIsPicked(this.CurrentFeatures.FirstOrDefault()?.GroupeItems, targets);
        SetIsPicked(this.PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems, targets);
    }

    /// <summary>
    /// Ticks the first item whose Symbol equals each target's Symbol (compared with ==), then
    /// removes the matched targets. Later groups therefore see only unmatched presets. Example:
    /// targets [A, B] with A found here leaves [B] for the next call. Null items, meaning an absent
    /// group, are ignored.
    /// </summary>
    private static void SetIsPicked(IEnumerable<FeaturesPickingItem>? items, List<IFeatures> targets)
    {
        if (items == null)
        {
            return;
        }
        var selectedFeatures = new List<IFeatures>();
        foreach (IFeatures target in targets) 
        { 
            FeaturesPickingItem? item = items.FirstOrDefault(item => item.Features.Symbol == target.Symbol);
            if (item != null)
            {
                item.IsPicked = true;
                selectedFeatures.Add(target);
            }
        }
        targets.RemoveAll(target => selectedFeatures.Contains(target));
    }

    private void InitializeFromFeaturesAnalysisResults(
        IEnumerable<AbnormalCondition> abnormalConditions,
        Func<IFeatures, int>? decimalPlaceGetMethod)
    {
        foreach (AbnormalCondition abnormalCondition in abnormalConditions)
        {
            // 特徴量分析中はItemsが空白である場合があるので、省いておく
            if (abnormalCondition.FeaturesAnalysisResults.IsAlarmThresholdCalculationCompleted)
            {
                var features = new List<Features>();
                var alarmThresholds = new List<AlarmThresholds>();
                var decimalPlaces = new List<int>();
                foreach (FeaturesAnalysisResult item in abnormalCondition.FeaturesAnalysisResults.Items)
                {
                    if (item.IsSelected)
                    {
                        features.Add(item.Features);
                        alarmThresholds.Add(item.AdjustedAlarmThresholds);
                        if (decimalPlaceGetMethod != null)
                        {
                            decimalPlaces.Add(
                                decimalPlaceGetMethod(item.Features));
                        }
                    }
                }
                this.ItemsByFeaturesAnalysisResults.Add(
                    new GroupedThresholdFeaturesPickingItem(
                        abnormalCondition.Id, 
                        $"{abnormalCondition.PartsName} / {abnormalCondition.AbnormalName}",
                        features, alarmThresholds, decimalPlaces));
            }
        }
    }

    /// <summary>
    /// Finds the group whose non-null Id equals each key and ticks the items at the listed
    /// positions. An unknown Id or an out-of-range index is skipped without error.
    /// </summary>
    private void PresetAsFeaturesAnalysisResults(Dictionary<Guid, List<int>> presetValueInfos)
    {
        foreach (KeyValuePair<Guid, List<int>> presetValueInfo in presetValueInfos)
        {
            GroupedThresholdFeaturesPickingItem? target = ItemsByFeaturesAnalysisResults.FirstOrDefault(item =>
                item.Id == null
                ? false
                : item.Id == presetValueInfo.Key);
            foreach (int itemInGroupIndex in presetValueInfo.Value)
            {
                FeaturesPickingItem? itemInGroup = target?.GroupeItems.ElementAtOrDefault(itemInGroupIndex);
                if (itemInGroup != null)
                {
                    itemInGroup.IsPicked = true;
                }
            }
        }
    }

    private void OnUncheckAllClicked()
    {
        if (IsFromAllFeatures)
        {
            DisableIsPicked(VoltageFeatures.FirstOrDefault()?.GroupeItems);
            DisableIsPicked(CurrentFeatures.FirstOrDefault()?.GroupeItems);
            DisableIsPicked(PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems);
        }
        else if (IsFromFeaturesAnalysisResults)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByFeaturesAnalysisResults)
            {
                DisableIsPicked(item.GroupeItems);
            }
            // Counters are refreshed here for the threshold sources; the all-features counters are
            // refreshed only by CanClickOk.
            SetPickedCounterTextInGroupeItem(ItemsByFeaturesAnalysisResults);
        }
        else if (IsFromAlarmSettings)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByAlarmSettings)
            {
                DisableIsPicked(item.GroupeItems);
            }
            SetPickedCounterTextInGroupeItem(ItemsByAlarmSettings);
        }
    }

    private void OnCancelClicked()
    {
        RaiseCloseRequest(CloseReasons.Cancel);
    }

    private void OnOkClicked()
    {
        RaiseCloseRequest(CloseReasons.Ok);
    }

    /// <summary>
    /// Always returns true, so OK is never disabled. The predicate is used to refresh counters,
    /// duplicate locks, the total text and the pick limit, in that order, each time it is
    /// evaluated.
    /// </summary>
    private bool CanClickOk()
    {
        if (IsFromAllFeatures)
        {
            SetPickedCounterText(VoltageFeatures);
            SetPickedCounterText(CurrentFeatures);
            SetPickedCounterText(PowerAndFrequencyFeatures);
        }
        else if (IsFromFeaturesAnalysisResults)
        {
            var groupItems = new List<FeaturesPickingItem>();
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByFeaturesAnalysisResults)
            {
                groupItems.AddRange(item.GroupeItems);
            }
            // Items from all groups are combined so a feature picked in one condition's group
            // locks the same feature in the others.
            SetCanBePickedForPreventingDuplication(groupItems);
            SetPickedCounterTextInGroupeItem(ItemsByFeaturesAnalysisResults);
        }
        else if (IsFromAlarmSettings)
        {
            var groupItems = new List<FeaturesPickingItem>();
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByAlarmSettings)
            {
                groupItems.AddRange(item.GroupeItems);
            }
            SetCanBePickedForPreventingDuplication(groupItems);
            SetPickedCounterTextInGroupeItem(ItemsByAlarmSettings);
        }
        base.RaisePropertyChanged(nameof(TotalPickedCountText));
        // Runs after the duplication pass, so for unpicked items the CanBePicked value written
        // here is the one that remains.
        this.PreventOverPicking();
        return true;
    }

    private static void DisableIsPicked(IEnumerable<FeaturesPickingItem>? items)
    {
        if (items == null)
        {
            return;
        }
        foreach (FeaturesPickingItem item in items)
        {
            item.IsPicked = false;
        }
    }

    /// <summary>
    /// Sets each group's counter to "(picked/total)". Example: 2 of 5 ticked gives "(2/5)". An
    /// empty collection is left untouched.
    /// </summary>
    private void SetPickedCounterText(IEnumerable<GroupedFeaturesPickingItem> items)
    {
        if (items.Any())
        {
            foreach (GroupedFeaturesPickingItem item in items)
            {
                int pickedCount = item.GroupeItems.Count(x => x.IsPicked);
                int totalCount = item.GroupeItems.Count;
                item.CounterText = $"({pickedCount}/{totalCount})";
            }
        }
    }

    private void SetPickedCounterTextInGroupeItem(IEnumerable<GroupedThresholdFeaturesPickingItem> items)
    {
        if (items.Any())
        {
            foreach (GroupedThresholdFeaturesPickingItem item in items)
            {
                int pickedCount = item.GroupeItems.Count(x => x.IsPicked);
                int totalCount = item.GroupeItems.Count;
                item.CounterText = $"({pickedCount}/{totalCount})";
            }
        }
    }

    /// <summary>
    /// Asks canPick about the current picks and applies the answer to unpicked items only. At the
    /// limit, unpicked items are locked while picked ones stay available for unticking.
    /// </summary>
    private void PreventOverPicking()
    {
        if (canPick == null || countForLimit == null)
        {
            return;
        }
        bool canPickResult = canPick(this.GetPickedFeatures());
        if (IsFromAllFeatures)
        {
            SetCanBePicked(VoltageFeatures.FirstOrDefault()?.GroupeItems, canPickResult);
            SetCanBePicked(CurrentFeatures.FirstOrDefault()?.GroupeItems, canPickResult);
            SetCanBePicked(PowerAndFrequencyFeatures.FirstOrDefault()?.GroupeItems, canPickResult);
        }
        else if (IsFromFeaturesAnalysisResults)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByFeaturesAnalysisResults)
            {
                SetCanBePicked(item.GroupeItems, canPickResult);
            }
        }
        else if (IsFromAlarmSettings)
        {
            foreach (GroupedThresholdFeaturesPickingItem item in ItemsByAlarmSettings)
            {
                SetCanBePicked(item.GroupeItems, canPickResult);
            }
        }
    }

    /// <summary>
    /// Picked items are never changed, so they stay togglable whatever value is passed.
    /// </summary>
    private static void SetCanBePicked(IEnumerable<FeaturesPickingItem>? items, bool value)
    {
        if (items == null)
        {
            return;
        }
        foreach (FeaturesPickingItem item in items)
        {
            if (!item.IsPicked)
            {
                item.CanBePicked = value;
            }
        }
    }

    /// <summary>
    /// First, every unpicked item sharing a Symbol with a picked item is locked. Then features that
    /// are unpicked in more than one place, grouped by the feature objects' own equality, are
    /// unlocked if no picked item has their Symbol. Example: X appears in groups G1 and G2; ticking
    /// X in G1 locks it in G2, and unticking it later unlocks both.
    /// </summary>
    private static void SetCanBePickedForPreventingDuplication(IEnumerable<FeaturesPickingItem>? items)
    {
        if (items == null)
        {
            return;
        }
        // These are deferred queries re-evaluated on each use. That is consistent here because
        // IsPicked is not changed inside this method.
        IEnumerable<FeaturesPickingItem> pickedItems = items.Where(item => item.IsPicked);
        IEnumerable<FeaturesPickingItem> unpickedItems = items.Where(item => !item.IsPicked);
        foreach (FeaturesPickingItem pickedItem in pickedItems)
        {
            SetCanBePicked(
                unpickedItems.Where(unpickedItem => 
                    unpickedItem.Features.Symbol == pickedItem.Features.Symbol),
                false);
        }
        IEnumerable<IFeatures> duplicatedFeautures = unpickedItems.Select(item => item.Features)
                        .GroupBy(x => x).Where(x => x.Count() > 1).Select(x => x.Key);
        foreach (IFeatures duplicatedFeature in duplicatedFeautures)
        {
            if (!pickedItems.Any(item => item.Features.Symbol == duplicatedFeature.Symbol))
            {
                SetCanBePicked(
                    unpickedItems.Where(item => item.Features.Symbol == duplicatedFeature.Symbol),
                    true);
            }
        }
    }
}
