using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7GE.Settings;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The initial and trigger settings. An enum setting is its member number; a quantity is its
    /// raw value.
    /// </summary>
    public partial class K7geCommunicationService
    {
        /// <summary>
        /// From here, one register each: setting change protection, alarm polarity, driving total
        /// use, maximum CH.
        /// </summary>
        public const ushort InitialSettingsAddress = 0x2000;

        public const ushort InitialSettingsCount = 4;

        /// <summary>
        /// From here, one register each: trigger signal reverse, average processing, motor stop
        /// waiting time, time to wait to stabilize.
        /// </summary>
        public const ushort TriggerSettingsAddress = 0x2100;

        public const ushort TriggerSettingsCount = 4;

        public Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, InitialSettingsAddress, InitialSettingsCount, cancelId, r =>
            {
                k7ge.SettingChangeProtection = (SettingChangeProtection)r[0];
                k7ge.AlarmPolarity = (AlarmPolarity)r[1];
                k7ge.DrivingTotalUse = (DrivingTotalUse)r[2];
                k7ge.MaximumCH = (MaximumCH)r[3];
            });
        }

        public Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, InitialSettingsAddress, new[]
            {
                (ushort)k7ge.SettingChangeProtection,
                (ushort)k7ge.AlarmPolarity,
                (ushort)k7ge.DrivingTotalUse,
                (ushort)k7ge.MaximumCH,
            }, cancelId);
        }

        public Task<CommunicationResults> ReadTriggerSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, TriggerSettingsAddress, TriggerSettingsCount, cancelId, r =>
            {
                k7ge.TriggerSignalReverse = (TriggerSignalReverse)r[0];
                k7ge.AverageProcessing = (AverageProcessing)r[1];
                k7ge.MotorStopWatingTime.SetValue(r[2]);
                k7ge.TimeToWaitToStabilize.SetValue(r[3]);
            });
        }

        public Task<CommunicationResults> WriteTriggerSettings(IPAddress ip, byte slaveAddress, K7ge k7ge, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, TriggerSettingsAddress, new[]
            {
                (ushort)k7ge.TriggerSignalReverse,
                (ushort)k7ge.AverageProcessing,
                (ushort)k7ge.MotorStopWatingTime.Value,
                (ushort)k7ge.TimeToWaitToStabilize.Value,
            }, cancelId);
        }
    }
}
