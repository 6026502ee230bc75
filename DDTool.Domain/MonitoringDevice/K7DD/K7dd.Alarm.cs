using DDTool.Domain.AlarmSettings;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    /// <summary>
    /// The alarm settings: alarm levels on features, at most one alarm per feature.
    /// </summary>
    public partial class K7dd
    {
        public List<AlarmInfo> AlarmInfos { get; set; } = new();

        /// <summary>
        /// The default is no alarm; true when there was any.
        /// </summary>
        public bool SetDefaultValuesToAlarmSettings()
        {
            var changed = AlarmInfos.Count > 0;
            AlarmInfos = new();
            return changed;
        }
    }
}
