/*
 * Reads and writes the four alarm settings of a K6CM as one block of holding registers at unit id
 * 1, mapping each register to the K6cm property at the same offset from 0x3000. Each method makes
 * a single Modbus request and passes its result back.
 */
using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6CM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K6cmCommunicationService
    {
        /// <summary>
        /// The unit id the device answers to for its alarm settings.
        /// </summary>
        private const byte AlarmUnitId = 1;

        // Register map of the alarm settings, in this order: motor shaft diameter, motor speed type
        // (0 = drive frequency, 1 = rotation speed), drive frequency, rotation speed.
        private const ushort MotorShaftDiameterAddress = 0x3000;

        private const ushort RotationOrDriveAddress = 0x3001;

        private const ushort DriveFrequencyAddress = 0x3002;

        private const ushort RotationSpeedAddress = 0x3003;

        public async Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, K6cm k6cm, Guid cancelId)
        {
            // One FC 03 request covers all four registers, 0x3000 to 0x3003; on failure the method
            // returns before anything is set on k6cm.
            var result = await modbus.ReadHoldingRegistersAsync(ipAddress, AlarmUnitId, MotorShaftDiameterAddress, 4, cancelId);
            if (result.IsAnyErrorOccured) { return result; }
            // Each index is the register address minus the block start, 0 here and 3 for the
            // rotation speed; SetValue(int) clamps the raw value to the parameter's limits.
            k6cm.MotorShaftDiameter.SetValue(result.Option[MotorShaftDiameterAddress - MotorShaftDiameterAddress]);
            k6cm.RotationOrDrive = (RotationOrDriveTypes)result.Option[RotationOrDriveAddress - MotorShaftDiameterAddress];
            k6cm.DriveFrequency.SetValue(result.Option[DriveFrequencyAddress - MotorShaftDiameterAddress]);
            k6cm.RotationSpeed.SetValue(result.Option[RotationSpeedAddress - MotorShaftDiameterAddress]);
            return result;
        }

        public Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, K6cm k6cm, Guid cancelId)
        {
            // The array follows register order, so one FC 16 request puts the values at 0x3000 to
            // 0x3003.
            var values = new[]
            {
                (ushort)k6cm.MotorShaftDiameter.Value,
                (ushort)k6cm.RotationOrDrive,
                (ushort)k6cm.DriveFrequency.Value,
                (ushort)k6cm.RotationSpeed.Value,
            };
            return modbus.WriteMultipleRegistersAsync(ipAddress, AlarmUnitId, MotorShaftDiameterAddress, values, cancelId);
        }
    }
}
