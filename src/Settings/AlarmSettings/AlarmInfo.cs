/*
 * Holds alarm rows for display: AlarmInfoGroupe pairs an optional name with an observable list of
 * AlarmInfoItem, and each item wraps an AlarmInfo with a score. Items expose the warning and
 * critical thresholds as text rounded to the AlarmInfo's decimal places. One item constructor
 * builds the AlarmInfo from a FeaturesAnalysisResult's adjusted thresholds.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Domain.Analysis;
using DDTool.Domain.AlarmSettings;
using DDTool.Infrastructure.Utilities;
using System.Collections.ObjectModel;

namespace DDTool.UI.Settings.AlarmSettings
{
    public class AlarmInfoGroupe
    {
        public string Name { get; }
        /// <summary>
        /// Created once and never replaced, so a binding to this list sees later additions and
        /// removals.
        /// </summary>
        public ObservableCollection<AlarmInfoItem> AlarmInfoItems { get; } = new ObservableCollection<AlarmInfoItem>();
        public AlarmInfoGroupe(string name = null)
        {
            Name = name;
        }
        
    }

    public class AlarmInfoItem : PropertyChangeNotifier
    {
        public AlarmInfo AlarmInfo { get; }
        public double Score { get; }

        public string WarningAlarmLevelText
        {
            // Uses the "N" format with DecimalPlace digits, e.g. a level of 1234.5 with
            // DecimalPlace 2 gives "1,234.50" in an en-US culture; a null AlarmInfo gives an empty
            // string.
            get => AlarmInfo?.AlarmThresholds.WarningLevel.ToString($"N{AlarmInfo.DecimalPlace}") ?? string.Empty;
        }

        public string CriticalAlarmLevelText
        {
            get => AlarmInfo?.AlarmThresholds.CriticalLevel.ToString($"N{AlarmInfo.DecimalPlace}") ?? string.Empty;
        }

        public bool IsMargeTarget { get; set; } = false;

        private bool canBeMargeTarget = true;

        public bool CanBeMargeTarget
        {
            get => canBeMargeTarget;
            // Goes through the base SetProperty helper, unlike IsMargeTarget, which is a plain
            // auto-property.
            set => SetProperty(ref canBeMargeTarget, value);
        }

        public AlarmInfoItem(AlarmInfo alarmInfo, double score)
        {
            this.AlarmInfo = alarmInfo;
            Score = score;
        }

        /// <summary>
        /// Takes the adjusted thresholds, not any other threshold set on the result.
        /// </summary>
        public AlarmInfoItem(FeaturesAnalysisResult f) : this()
        {
            this.AlarmInfo = new AlarmInfo(f.Features, f.DecimalPlace, f.AlarmClassification,
                f.AdjustedAlarmThresholds.WarningLevel, f.AdjustedAlarmThresholds.CriticalLevel, 
                f.AdjustedAlarmThresholds.Min, f.AdjustedAlarmThresholds.Max);

            this.Score = f.Score;
        }

        /// <summary>
        /// Leaves AlarmInfo null and Score 0, so both threshold texts come out empty.
        /// </summary>
        public AlarmInfoItem()
        {
            
        }
    }

}
