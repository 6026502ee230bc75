using System.Net;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The alarm settings: one block of AlarmRegisterCount registers per channel of
    /// K7ddFeaturesSource.AllFeatures, from AlarmSettingsAddress: the alarm kind (AlarmKind…
    /// values), the warning level and the critical level, both signed and in the feature's raw unit
    /// (value × 10^DecimalPlace).
    /// </summary>
    public partial class K7ddCommunicationService
    {
        public const ushort AlarmSettingsAddress = 0x6000;

        public const ushort AlarmRegisterCount = 3;

        public const ushort AlarmKindNone = 0;

        public const ushort AlarmKindUpperLimit = 1;

        public const ushort AlarmKindLowerLimit = 2;

        private static ushort AlarmSettingsCount => (ushort)(K7ddFeaturesSource.AllFeatures.Count * AlarmRegisterCount);

        /// <summary>
        /// A level read back has no range of its own: Min and Max are the lower and the higher of the
        /// two levels.
        /// </summary>
        public Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ipAddress, slaveAddress, AlarmSettingsAddress, AlarmSettingsCount, cancelId, r =>
            {
                var alarmInfos = new List<AlarmInfo>();
                for (var channel = 0; channel < K7ddFeaturesSource.AllFeatures.Count; channel++)
                {
                    var kind = r[channel * AlarmRegisterCount];
                    if (kind == AlarmKindNone) { continue; }
                    var features = K7ddFeaturesSource.AllFeatures[channel];
                    var warning = features.ToValue((short)r[channel * AlarmRegisterCount + 1]);
                    var critical = features.ToValue((short)r[channel * AlarmRegisterCount + 2]);
                    var classification = kind == AlarmKindLowerLimit ? AlarmClassifications.LowerLimit : AlarmClassifications.UpperLimit;
                    alarmInfos.Add(new AlarmInfo(features, features.DecimalPlace, classification, warning, critical, Math.Min(warning, critical), Math.Max(warning, critical)));
                }
                k7dd.AlarmInfos = alarmInfos;
            });
        }

        /// <summary>
        /// An alarm on a feature the K7DD does not compute is left out.
        /// </summary>
        public Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            var values = new ushort[AlarmSettingsCount];
            foreach (var alarmInfo in k7dd.AlarmInfos)
            {
                var features = K7ddFeaturesSource.GetFeatures(alarmInfo.Features.Symbol.Body);
                if (features == null) { continue; }
                var offset = K7ddFeaturesSource.GetChannelIndex(features) * AlarmRegisterCount;
                var scale = Math.Pow(10, features.DecimalPlace);
                values[offset] = alarmInfo.AlarmClassification == AlarmClassifications.LowerLimit ? AlarmKindLowerLimit : AlarmKindUpperLimit;
                values[offset + 1] = (ushort)(short)Math.Round(alarmInfo.AlarmThresholds.WarningLevel * scale);
                values[offset + 2] = (ushort)(short)Math.Round(alarmInfo.AlarmThresholds.CriticalLevel * scale);
            }
            return modbus.WriteMultipleRegistersAsync(ipAddress, slaveAddress, AlarmSettingsAddress, values, cancelId);
        }
    }
}
