namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// On which side of the normal state an alarm is raised: when the feature rises to its levels
    /// (UpperLimit) or falls to them (LowerLimit).
    /// </summary>
    public enum AlarmClassifications
    {
        UpperLimit,
        LowerLimit,
    }
}
