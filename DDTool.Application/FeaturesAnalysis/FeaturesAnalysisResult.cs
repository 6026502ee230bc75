using System.ComponentModel;
using DDTool.Domain.Analysis;

namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// The analysis of one feature for one abnormal condition.
    /// </summary>
    public class FeaturesAnalysisResult : INotifyPropertyChanged
    {
        private bool isSelected;

        public event PropertyChangedEventHandler? PropertyChanged;

        public Features Features { get; set; } = new();

        /// <summary>
        /// The values of the feature in the normal data.
        /// </summary>
        public List<double>? NormalData { get; set; }

        /// <summary>
        /// The values of the feature in the abnormal data: the samples of a capture, or the minimum
        /// and the maximum value. Null when the abnormal data has no such feature.
        /// </summary>
        public List<double>? AbnormalData { get; set; }

        /// <summary>
        /// The change rate of the abnormal data against the normal data, in percent (see
        /// FeaturesAnalysisService.GetChangeRate).
        /// </summary>
        public double Score { get; set; }

        /// <summary>
        /// Whether the feature is used (活用する).
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) { return; }
                isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public AlarmThresholds AdjustedAlarmThresholds { get; set; } = new();

        public int DecimalPlace { get; set; }

        /// <summary>
        /// UpperLimit when the abnormal data lies above the normal data on average, else LowerLimit.
        /// </summary>
        public AlarmClassifications AlarmClassification { get; set; }

        /// <summary>
        /// Sets the alarm levels from the normal data, on the side of AlarmClassification:
        /// WarningLevel = mean ± k·σ and CriticalLevel = mean ± 2k·σ, where mean and σ (standard
        /// deviation) are those of NormalData and k is 2 or 5 by the alarm timing; σ is one step of
        /// the last decimal place when the normal data does not vary. Min and Max are the lowest and
        /// highest of the data and the two levels.
        /// </summary>
        public void AdjustAlarmThresholds(AlarmTimings alarmTiming)
        {
            if (NormalData == null || NormalData.Count == 0) { return; }
            var mean = NormalData.Average();
            var sigma = Math.Sqrt(NormalData.Average(v => (v - mean) * (v - mean)));
            if (sigma == 0) { sigma = Math.Pow(10, -DecimalPlace); }
            var k = alarmTiming == AlarmTimings.TwoTimesAnalysisData ? 2 : 5;
            var step = (AlarmClassification == AlarmClassifications.UpperLimit ? 1 : -1) * k * sigma;
            double[] values = [.. NormalData, .. AbnormalData ?? [], mean + step, mean + 2 * step];
            AdjustedAlarmThresholds = new AlarmThresholds(mean + step, mean + 2 * step, values.Min(), values.Max());
        }
    }
}
