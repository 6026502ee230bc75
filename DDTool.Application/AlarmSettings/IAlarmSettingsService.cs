using DDTool.Application.FeaturesAnalysis;

namespace DDTool.Application.AlarmSettings
{
    public interface IAlarmSettingsService
    {
        /// <summary>
        /// Sets the alarms of the pair's K7DD (nothing for another device) from features analysis
        /// results, such as the selected results of the machine's abnormal conditions: one alarm per
        /// feature, from the first of its results, with the adjusted thresholds. The pair's alarm
        /// settings then come from the features analysis.
        /// </summary>
        void SetAlarmInfos(Guid machineAndDeviceId, IEnumerable<FeaturesAnalysisResult> results);
    }
}
