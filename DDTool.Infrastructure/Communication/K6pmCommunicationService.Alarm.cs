using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6pmCommunicationService
    {
        /// <summary>
        /// The unit id the device answers to for its thresholds and the maximum temperature reset.
        /// </summary>
        private const byte AlarmUnitId = 1;

        // Register map of the thresholds: one block per sensor, sensor 1 first. A block holds, for
        // each segment "00" to "15", the temperature caution, temperature warning, difference caution
        // and difference warning, then the caution and warning of the whole sensor. Raw values are
        // tenths of a degree, as signed 16-bit numbers. The blocks lie after the sensor data blocks
        // (SensorDataAddress).
        private const ushort ThresholdSensor1Address = 0x5000;

        private const ushort ThresholdSensorStride = 0x50;

        private const int ThresholdRegistersPerSegment = 4;

        private const ushort ThresholdRegisterCount = SensorCautionThreshold.SegmentCount * ThresholdRegistersPerSegment + 2;

        // Writing the command value to this register clears the maximum temperatures of all sensors.
        public const ushort ResetMaxTemperatureAddress = 0x3F00;

        public const ushort ResetMaxTemperatureCommand = 1;

        public async Task<CommunicationResults<SensorCautionThreshold>> ReadThreshold(K6pm k6pm, Guid cancelId)
        {
            var read = await modbus.ReadHoldingRegistersAsync(k6pm.IpAddress, AlarmUnitId, GetThresholdAddress(k6pm.CurrentSensorNoInt), ThresholdRegisterCount, cancelId);
            if (read.IsAnyErrorOccured) { return CommunicationResults<SensorCautionThreshold>.From(read); }
            var values = read.Option.Select(x => (short)x).ToArray();
            var data = new SensorCautionThreshold(k6pm.Id.ToString(), k6pm.CurrentSensorNo);
            for (var i = 0; i < SensorCautionThreshold.SegmentCount; i++)
            {
                var offset = i * ThresholdRegistersPerSegment;
                data.SetSegThreshold(SensorCautionThreshold.GetSegmentId(i),
                    new Threshold { Caution = values[offset], Warning = values[offset + 1] },
                    new Threshold { Caution = values[offset + 2], Warning = values[offset + 3] });
            }
            data.SensorThreshold.Caution = values[ThresholdRegisterCount - 2];
            data.SensorThreshold.Warning = values[ThresholdRegisterCount - 1];
            return CommunicationResults<SensorCautionThreshold>.From(read, data);
        }

        public Task<CommunicationResults> WriteThreshold(SensorCautionThreshold data, K6pm k6pm, Guid cancelId)
        {
            var values = new List<short>();
            for (var i = 0; i < SensorCautionThreshold.SegmentCount; i++)
            {
                data.GetSegThreshold(SensorCautionThreshold.GetSegmentId(i), out var temp, out var diff);
                values.AddRange(new[] { temp.Caution, temp.Warning, diff.Caution, diff.Warning });
            }
            values.Add(data.SensorThreshold.Caution);
            values.Add(data.SensorThreshold.Warning);
            return modbus.WriteMultipleRegistersAsync(k6pm.IpAddress, AlarmUnitId, GetThresholdAddress(int.Parse(data.SensorNo)), values.Select(x => (ushort)x).ToArray(), cancelId);
        }

        public Task<CommunicationResults> ResetMaxTemperature(IPAddress ipAddress, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ipAddress, AlarmUnitId, ResetMaxTemperatureAddress, ResetMaxTemperatureCommand, cancelId);
        }

        private static ushort GetThresholdAddress(int sensorNo) => (ushort)(ThresholdSensor1Address + (sensorNo - 1) * ThresholdSensorStride);
    }
}
