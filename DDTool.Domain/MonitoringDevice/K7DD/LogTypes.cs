namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// The kinds of log a K7DD collects in its log buffer. TriggerLog is 0: the trigger settings
    /// page asks for the trigger features with the literal 0.
    /// </summary>
    public enum LogTypes
    {
        TriggerLog = 0,
        Normal = 1,
        Features = 2,
    }
}
