using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7tmCommunicationService
    {
        /// <summary>
        /// The present value of each feature, one signed register each, in the order of
        /// K7tmFeatures.AllFeatures.
        /// </summary>
        public const ushort LoggingValuesAddress = 0x4000;

        /// <summary>
        /// One register per status (0 or 1), in the order of K7tm.GetLoggingTargetStatus(): the
        /// statuses of CH1, then those of CH2.
        /// </summary>
        public const ushort LoggingStatusesAddress = 0x4100;

        public Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K7tm device, Guid cancelId)
        {
            var features = device.LoggingTargetFeaturesInfo.ToList();
            var all = K7tmFeatures.AllFeatures.ToList();
            return LoggingRegisters.ReadAsync(modbus, device.IpAddress, (byte)device.SlaveAddress.Value,
                LoggingValuesAddress, all.Count, raw => features.Select(f => f.ToValue(raw[all.IndexOf(f)])).ToArray(),
                LoggingStatusesAddress, device.GetLoggingTargetStatus().Count(), cancelId);
        }
    }
}
