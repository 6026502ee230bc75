namespace DDTool.Application.FeaturesAnalysis
{
    /// <summary>
    /// When an alarm is raised (アラーム発報条件): how far from the normal state the alarm levels
    /// are, in multiples of the spread of the analysed normal data (see
    /// FeaturesAnalysisResult.AdjustAlarmThresholds).
    /// </summary>
    public enum AlarmTimings
    {
        TwoTimesAnalysisData,
        FiveTimesAnalysisData,
    }
}
