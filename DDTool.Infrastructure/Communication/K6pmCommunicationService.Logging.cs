using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6pmCommunicationService
    {
        /// <summary>
        /// One register per status (0 or 1), in the order of K6pm.GetLoggingTargetStatusNames(). The
        /// segment temperatures are the current ones of the sensor blocks (SegmentTempOffset).
        /// </summary>
        public const ushort LoggingStatusesAddress = 0x4100;

        /// <summary>
        /// Reads the current segment temperatures of each registered sensor, then the statuses.
        /// </summary>
        public async Task<CommunicationResults<LoggingValues>> ReadLoggingValues(K6pm device, Guid cancelId)
        {
            var values = new List<double>();
            foreach (var sensor in device.LoggingTargetFeaturesInfo)
            {
                var sensorNo = sensor.ListFeature[0].SensorNo;
                var temps = await LoggingRegisters.ReadRawValuesAsync(modbus, device.IpAddress, SettingsUnitId, GetSensorRegister(sensorNo, SegmentTempOffset), SegmentTemp.SegmentCount, cancelId);
                if (temps.IsAnyErrorOccured)
                {
                    return CommunicationResults<LoggingValues>.From(temps);
                }
                values.AddRange(sensor.ListFeature.Select(f => K6pmFeatures.ToValue(temps.Option[f.SegmentIndex])));
            }
            return await LoggingRegisters.ReadStatusesAsync(modbus, device.IpAddress, SettingsUnitId, values.ToArray(), LoggingStatusesAddress, device.GetLoggingTargetStatusNames().Count(), cancelId);
        }
    }
}
