using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7GE;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7geCommunicationService
    {
        /// <summary>
        /// The present measured value of each channel, one signed register each, CH1 first.
        /// </summary>
        public const ushort LoggingValuesAddress = 0x4000;

        /// <summary>
        /// One register per status (0 or 1), in the order of K7ge.GetLoggingTargetStatusNames().
        /// </summary>
        public const ushort LoggingStatusesAddress = 0x4100;

        public Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7ge device, Guid cancelId)
        {
            var features = device.LoggingTargetFeaturesInfo.ToList();
            return LoggingRegisters.ReadAsync(modbus, device.IpAddress, (byte)device.SlaveAddress.Value,
                LoggingValuesAddress, K7geFeatures.AllFeatures.Count, raw => features.Select(f => K7geFeatures.ToValue(raw[f.ChannelIndex])).ToArray(),
                LoggingStatusesAddress, device.GetLoggingTargetStatusNames().Count(), cancelId);
        }
    }
}
