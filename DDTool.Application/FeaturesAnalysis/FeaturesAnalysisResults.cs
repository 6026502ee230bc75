using System.Xml.Serialization;

namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// The features analysis of an abnormal condition: one result per feature, the alarm timing and
    /// how far the user has got in the three steps.
    /// </summary>
    public class FeaturesAnalysisResults
    {
        private AlarmTimings alarmTiming = FeaturesAnalysisService.AlarmTiming;

        public List<FeaturesAnalysisResult> Items { get; set; } = [];

        /// <summary>
        /// Setting it sets the alarm levels of every item anew from the analysis, dropping edits.
        /// </summary>
        [XmlIgnore]
        public AlarmTimings AlarmTiming
        {
            get => alarmTiming;
            set
            {
                alarmTiming = value;
                Items.ForEach(i => i.AdjustAlarmThresholds(value));
            }
        }

        /// <summary>
        /// The alarm timing as the project file keeps it, without touching the stored levels.
        /// </summary>
        [XmlElement(nameof(AlarmTiming))]
        public AlarmTimings StoredAlarmTiming
        {
            get => alarmTiming;
            set => alarmTiming = value;
        }

        public bool IsDataRegistrationCompleted { get; set; }

        public bool IsFeaturesSelectionCompleted { get; set; }

        public bool IsAlarmThresholdCalculationCompleted { get; set; }
    }
}
