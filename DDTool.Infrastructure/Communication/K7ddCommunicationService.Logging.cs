using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7ddCommunicationService
    {
        /// <summary>
        /// The present value of each feature, one signed register each, in the order of
        /// K7ddFeaturesSource.AllFeatures (the feature's channel).
        /// </summary>
        public const ushort LoggingValuesAddress = 0x4000;

        /// <summary>
        /// One register per status (0 or 1), in the order of K7dd.GetLoggingTargetStatusNames().
        /// </summary>
        public const ushort LoggingStatusesAddress = 0x4100;

        public Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7dd device, Guid cancelId)
        {
            var features = device.LoggingTargetK7ddFeaturesInfo.ToList();
            return LoggingRegisters.ReadAsync(modbus, device.IpAddress, (byte)device.SlaveAddress.Value,
                LoggingValuesAddress, K7ddFeaturesSource.AllFeatures.Count, raw => features.Select(f => f.ToValue(raw[K7ddFeaturesSource.GetChannelIndex(f)])).ToArray(),
                LoggingStatusesAddress, device.GetLoggingTargetStatusNames().Count(), cancelId);
        }
    }
}
