using System.Net;
using DDTool.Domain.Common;
using DDTool.Domain.Communication;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The initial settings, the sensor registration and the sensor data. An enum setting is its
    /// member number; a temperature is in tenths of a degree (signed).
    /// The reads with keepConnection or KeepingConnection run over the connection the caller has
    /// opened with ConnectAsync for the same cancel id; the Modbus service reuses it.
    /// </summary>
    public partial class K6pmCommunicationService
    {
        /// <summary>
        /// The device answers as this Modbus unit.
        /// </summary>
        public const byte SettingsUnitId = 1;

        /// <summary>
        /// From here, one register each: temperature unit, arrival prediction, alarm latch,
        /// transistor output, use of running time, TR3 output mode.
        /// </summary>
        public const ushort InitialSettingsAddress = 0x2000;

        public const ushort InitialSettingsCount = 6;

        /// <summary>
        /// The mode command (one of the …Command values below); the device acts on each write.
        /// </summary>
        public const ushort SensorCommandRegister = 0x2200;

        /// <summary>
        /// The sensor number of the position adjustment and position registration commands,
        /// written together with the command.
        /// </summary>
        public const ushort SensorCommandSensorNoRegister = 0x2201;

        public const ushort MonitoringModeCommand = 1;

        public const ushort SensorSearchModeCommand = 2;

        public const ushort SensorSearchModeByRegistrationCancelCommand = 3;

        public const ushort SensorPositionAdjustmentModeCommand = 4;

        public const ushort ReflectSensorSearchResultCommand = 5;

        public const ushort RegisterSensorPositionCommand = 6;

        /// <summary>
        /// From here, one register per sensor: 1 when the sensor is registered.
        /// </summary>
        public const ushort RegisterStatusAddress = 0x2300;

        /// <summary>
        /// Each sensor has a block of SensorDataBlockSize registers from here, sensor 1 first.
        /// </summary>
        public const ushort SensorDataAddress = 0x3000;

        public const ushort SensorDataBlockSize = 0x100;

        /// <summary>
        /// In a sensor block, one register each: status (SensorStatus.StatusBit), link status
        /// (K6pmConstants.ComStatus).
        /// </summary>
        public const ushort SensorStatusOffset = 0x00;

        /// <summary>
        /// In a sensor block: the current temperatures of the 16 segments, their maximum
        /// temperatures, the internal current temperature, the internal maximum temperature.
        /// </summary>
        public const ushort SegmentTempOffset = 0x10;

        /// <summary>
        /// In a sensor block: 1 when the thermal image is ready, then the cell temperatures row by
        /// row.
        /// </summary>
        public const ushort CellTempOffset = 0x40;

        public Task<CommunicationResults> ReadInitialSettings(IPAddress ip, K6pm k6pm, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, SettingsUnitId, InitialSettingsAddress, InitialSettingsCount, cancelId, r =>
            {
                k6pm.CurrentTemperatureUnit = (TemperatureUnitRange)r[0];
                k6pm.CurrentArrivalPrediction = (PredictedArrivalTimeRange)r[1];
                k6pm.CurrentAlarmLatch = (AlarmLatchRange)r[2];
                k6pm.CurrentTransistorOutput = (TransistorOutputTypeRange)r[3];
                k6pm.CurrentUseRunningTime = (UseRunningTimeRange)r[4];
                k6pm.Tr3OutputMode = (Tr3OutputModes)r[5];
            });
        }

        public Task<CommunicationResults> WriteInitialSettings(IPAddress ip, K6pm k6pm, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, SettingsUnitId, InitialSettingsAddress, new[]
            {
                (ushort)k6pm.CurrentTemperatureUnit,
                (ushort)k6pm.CurrentArrivalPrediction,
                (ushort)k6pm.CurrentAlarmLatch,
                (ushort)k6pm.CurrentTransistorOutput,
                (ushort)k6pm.CurrentUseRunningTime,
                (ushort)k6pm.Tr3OutputMode,
            }, cancelId);
        }

        public Task<CommunicationResults> MoveToSensorSearchMode(IPAddress ip, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ip, SettingsUnitId, SensorCommandRegister, SensorSearchModeCommand, cancelId);
        }

        public Task<CommunicationResults> MoveToSensorSearchModeByRegistrationCancel(IPAddress ip, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ip, SettingsUnitId, SensorCommandRegister, SensorSearchModeByRegistrationCancelCommand, cancelId);
        }

        public Task<CommunicationResults> MoveToSensorPositionAdjustmentMode(IPAddress ip, int sensorNo, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, SettingsUnitId, SensorCommandRegister, new[] { SensorPositionAdjustmentModeCommand, (ushort)sensorNo }, cancelId);
        }

        public Task<CommunicationResults> ReflectSensorSearchResult(IPAddress ip, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ip, SettingsUnitId, SensorCommandRegister, ReflectSensorSearchResultCommand, cancelId);
        }

        public Task<CommunicationResults> MoveToMonitoringMode(IPAddress ip, Guid cancelId)
        {
            return modbus.WriteSingleRegisterAsync(ip, SettingsUnitId, SensorCommandRegister, MonitoringModeCommand, cancelId);
        }

        public Task<CommunicationResults> RegisterSensorPosition(IPAddress ip, int sensorNo, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, SettingsUnitId, SensorCommandRegister, new[] { RegisterSensorPositionCommand, (ushort)sensorNo }, cancelId);
        }

        public async Task<CommunicationResults<ComDataBase>> ReadSensorData(K6pm k6pm, SensorStatus sensor, Guid cancelId, bool keepConnection)
        {
            var results = await SettingsRegisters.ReadAsync(modbus, k6pm.IpAddress, SettingsUnitId, GetSensorRegister(int.Parse(sensor.SensorNo), SensorStatusOffset), 2, cancelId, r =>
            {
                sensor.Status = (SensorStatus.StatusBit)r[0];
                sensor.IsValid = sensor.Status != SensorStatus.StatusBit.Data_notExist;
                if (sensor is SensorSegmentData segmentData)
                {
                    segmentData.ComStatus = (K6pmConstants.ComStatus)r[1];
                }
            });
            return results.IsAnyErrorOccured ? CommunicationResults<ComDataBase>.From(results) : CommunicationResults<ComDataBase>.Succeeded(sensor);
        }

        public async Task<CommunicationResults<Dictionary<string, bool>>> ReadRegisterStatus(K6pm k6pm, Guid cancelId, bool keepConnection)
        {
            var results = await modbus.ReadHoldingRegistersAsync(k6pm.IpAddress, SettingsUnitId, RegisterStatusAddress, K6pm.SensorCount, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<Dictionary<string, bool>>.From(results);
            }
            return CommunicationResults<Dictionary<string, bool>>.Succeeded(
                results.Option.Select((value, i) => (no: (i + 1).ToString(), value)).ToDictionary(x => x.no, x => x.value != 0));
        }

        public async Task<CommunicationResults<SegmentTemp>> ReadCurrentSensorSegmentTempKeepingConnection(K6pm k6pm, Guid cancelId)
        {
            const int count = SegmentTemp.SegmentCount;
            var results = await modbus.ReadHoldingRegistersAsync(k6pm.IpAddress, SettingsUnitId, GetSensorRegister(k6pm.CurrentSensorNoInt, SegmentTempOffset), count * 2 + 2, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<SegmentTemp>.From(results);
            }
            var temps = results.Option.Select(v => (short)v).ToArray();
            return CommunicationResults<SegmentTemp>.Succeeded(new SegmentTemp
            {
                SegCurTemp = temps[..count],
                SegMaxTemp = temps[count..(count * 2)],
                InternalCurTemp = temps[count * 2],
                InternalMaxTemp = temps[count * 2 + 1],
            });
        }

        public async Task<CommunicationResults<CellTempList>> ReadCellTempListKeepingConnection(K6pm k6pm, Guid cancelId)
        {
            var results = await modbus.ReadHoldingRegistersAsync(k6pm.IpAddress, SettingsUnitId, GetSensorRegister(k6pm.CurrentSensorNoInt, CellTempOffset), CellTempList.CellCount + 1, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<CellTempList>.From(results);
            }
            return CommunicationResults<CellTempList>.Succeeded(new CellTempList
            {
                Result = results.Option[0] != 0,
                CellTemps = results.Option.Skip(1).Select(v => (short)v).ToArray(),
            });
        }

        private static ushort GetSensorRegister(int sensorNo, ushort offset) => (ushort)(SensorDataAddress + (sensorNo - 1) * SensorDataBlockSize + offset);
    }
}
