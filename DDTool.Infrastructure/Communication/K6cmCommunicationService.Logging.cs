using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6CM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6cmCommunicationService
    {
        /// <summary>
        /// The present value of each feature, one signed register each, in the order of
        /// K6cmFeatures.AllFeatures (unit SettingsUnitId).
        /// </summary>
        public const ushort LoggingValuesAddress = 0x4000;

        /// <summary>
        /// One register per status (0 or 1), in the order of K6cm.GetLoggingTargetStatusNames().
        /// </summary>
        public const ushort LoggingStatusesAddress = 0x4100;

        public Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K6cm device, Guid cancelId)
        {
            return LoggingRegisters.ReadAsync(modbus, device.IpAddress, SettingsUnitId,
                LoggingValuesAddress, K6cmFeatures.AllFeatures.Count, raw => raw.Select(K6cmFeatures.ToValue).ToArray(),
                LoggingStatusesAddress, device.GetLoggingTargetStatusNames().Count(), cancelId);
        }
    }
}
