using System.Net;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6CM.Settings;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The initial and trigger settings. An enum setting is its member number; a quantity is its
    /// raw value.
    /// </summary>
    public partial class K6cmCommunicationService
    {
        /// <summary>
        /// The device answers as this Modbus unit.
        /// </summary>
        public const byte SettingsUnitId = 1;

        /// <summary>
        /// From here, one register each: alarm latch, output method, current input range, use of
        /// running time, display value type, temperature unit, circuit topology, use of inverter,
        /// inverter special measurement.
        /// </summary>
        public const ushort InitialSettingsAddress = 0x2000;

        public const ushort InitialSettingsCount = 9;

        /// <summary>
        /// From here, one register each: trigger mode, moving average times, degradation level 1
        /// moving average times, degradation level 2 moving average times, trigger type, delay
        /// count, trigger level, measure count.
        /// </summary>
        public const ushort TriggerSettingsAddress = 0x2100;

        public const ushort TriggerSettingsCount = 8;

        public Task<CommunicationResults> ReadInitialSettings(IPAddress ip, K6cm k6cm, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, SettingsUnitId, InitialSettingsAddress, InitialSettingsCount, cancelId, r =>
            {
                k6cm.CurrentAlarmLatch = (AlarmLatchRange)r[0];
                k6cm.CurrentOutputMethod = (TransistorOutputMethod)r[1];
                k6cm.CurrentInputRange = (CurrentInputRanges)r[2];
                k6cm.CurrentUseRunningTime = (UseRunningTimeRange)r[3];
                k6cm.CurrentDisplayValueType = (DisplayValueType)r[4];
                k6cm.CurrentTemperatureUnitRange = (TemperatureUnitRange)r[5];
                k6cm.CurrentCircuitTopologyRange = (CircuitTopologyRange)r[6];
                k6cm.CurrentUsingInverterRange = (UsingInverterRange)r[7];
                k6cm.CurrentInverterSpecialMeasurementRange = (InverterSpecialMeasurementRange)r[8];
            });
        }

        public Task<CommunicationResults> WriteInitialSettings(IPAddress ip, K6cm k6cm, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, SettingsUnitId, InitialSettingsAddress, new[]
            {
                (ushort)k6cm.CurrentAlarmLatch,
                (ushort)k6cm.CurrentOutputMethod,
                (ushort)k6cm.CurrentInputRange,
                (ushort)k6cm.CurrentUseRunningTime,
                (ushort)k6cm.CurrentDisplayValueType,
                (ushort)k6cm.CurrentTemperatureUnitRange,
                (ushort)k6cm.CurrentCircuitTopologyRange,
                (ushort)k6cm.CurrentUsingInverterRange,
                (ushort)k6cm.CurrentInverterSpecialMeasurementRange,
            }, cancelId);
        }

        public Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, K6cm k6cm, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, SettingsUnitId, TriggerSettingsAddress, TriggerSettingsCount, cancelId, r =>
            {
                k6cm.CurrentTriggerModeRange = (TriggerModeRange)r[0];
                k6cm.CurrentMovingAverageTimesRange = (MovingAverageTimesRange)r[1];
                k6cm.CurrentDegradationLevel1MovingAverageTimes = (DegradationLevel1MovingAverageTimes)r[2];
                k6cm.CurrentDegradationLevel2MovingAverageTimes = (DegradationLevel2MovingAverageTimes)r[3];
                k6cm.CurrentTriggerTypeRange = (TriggerTypeRange)r[4];
                k6cm.DelayCount.SetValue(r[5]);
                k6cm.TriggerLevel.SetValue(r[6]);
                k6cm.MeasureCount.SetValue(r[7]);
            });
        }

        public Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, K6cm k6cm, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, SettingsUnitId, TriggerSettingsAddress, new[]
            {
                (ushort)k6cm.CurrentTriggerModeRange,
                (ushort)k6cm.CurrentMovingAverageTimesRange,
                (ushort)k6cm.CurrentDegradationLevel1MovingAverageTimes,
                (ushort)k6cm.CurrentDegradationLevel2MovingAverageTimes,
                (ushort)k6cm.CurrentTriggerTypeRange,
                (ushort)k6cm.DelayCount.Value,
                (ushort)k6cm.TriggerLevel.Value,
                (ushort)k6cm.MeasureCount.Value,
            }, cancelId);
        }
    }
}
