using System.Net;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7DD.Settings;
using DDTool.Domain.Measurement;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The initial and trigger settings. An enum setting is its member number; a quantity is its
    /// raw value.
    /// </summary>
    public partial class K7ddCommunicationService
    {
        /// <summary>
        /// From here, one register each: wiring method, current input range, voltage input range,
        /// parameter calculation cycle.
        /// </summary>
        public const ushort InitialSettingsAddress = 0x2000;

        public const ushort InitialSettingsCount = 4;

        /// <summary>
        /// From here, one register each: trigger mode, trigger source (its index among the trigger
        /// features), trigger classification, trigger level (signed), delay count, measure count,
        /// hysteresis.
        /// </summary>
        public const ushort TriggerSettingsAddress = 0x2100;

        public const ushort TriggerSettingsCount = 7;

        public Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, InitialSettingsAddress, InitialSettingsCount, cancelId, r =>
            {
                k7dd.WiringMethod = (WiringMethods)r[0];
                k7dd.CurrentInputRange = (CurrentInputRanges)r[1];
                k7dd.VoltageInputRange = (VoltageInputRanges)r[2];
                k7dd.ParameterCalculationCycle.SetValue(r[3]);
            });
        }

        public Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, InitialSettingsAddress, new[]
            {
                (ushort)k7dd.WiringMethod,
                (ushort)k7dd.CurrentInputRange,
                (ushort)k7dd.VoltageInputRange,
                (ushort)k7dd.ParameterCalculationCycle.Value,
            }, cancelId);
        }

        public Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, TriggerSettingsAddress, TriggerSettingsCount, cancelId, r =>
            {
                k7dd.TriggerMode = (TriggerModes)r[0];
                k7dd.TriggerSourceIndex = r[1];
                k7dd.TriggerClassification = (TriggerClassifications)r[2];
                k7dd.TriggerLevel.SetValue((short)r[3]);
                k7dd.DelayCount.SetValue(r[4]);
                k7dd.MeasureCount.SetValue(r[5]);
                k7dd.Hysteresis.SetValue(r[6]);
            });
        }

        public Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, TriggerSettingsAddress, new[]
            {
                (ushort)k7dd.TriggerMode,
                (ushort)k7dd.TriggerSourceIndex,
                (ushort)k7dd.TriggerClassification,
                (ushort)k7dd.TriggerLevel.Value,
                (ushort)k7dd.DelayCount.Value,
                (ushort)k7dd.MeasureCount.Value,
                (ushort)k7dd.Hysteresis.Value,
            }, cancelId);
        }
    }
}
