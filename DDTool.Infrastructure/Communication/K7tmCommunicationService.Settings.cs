using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Infrastructure.Communication
{
    /// <summary>
    /// The initial settings and the reference resistances. An enum setting is its member number;
    /// a quantity is its raw value.
    /// </summary>
    public partial class K7tmCommunicationService
    {
        /// <summary>
        /// One register: maximum CH.
        /// </summary>
        public const ushort InitialSettingsAddress = 0x2000;

        public const ushort InitialSettingsCount = 1;

        /// <summary>
        /// From here, one register each: reference resistance of CH1, of CH2.
        /// </summary>
        public const ushort ReferenceResistanceAddress = 0x2100;

        public const ushort ReferenceResistanceCount = 2;

        /// <summary>
        /// From here, one read-only register each: the heater resistance measured now on CH1, on
        /// CH2, raw in the unit of the reference resistances.
        /// </summary>
        public const ushort HeaterResistanceAddress = 0x2110;

        public const ushort HeaterResistanceCount = 2;

        public Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, InitialSettingsAddress, InitialSettingsCount, cancelId, r =>
            {
                k7tm.MaximumCH = (MaximumCH)r[0];
            });
        }

        public Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, InitialSettingsAddress, new[]
            {
                (ushort)k7tm.MaximumCH,
            }, cancelId);
        }

        public Task<CommunicationResults> ReadReferenceResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            return SettingsRegisters.ReadAsync(modbus, ip, slaveAddress, ReferenceResistanceAddress, ReferenceResistanceCount, cancelId, r =>
            {
                k7tm.ReferenceResistanceCH1.SetValue(r[0]);
                k7tm.ReferenceResistanceCH2.SetValue(r[1]);
            });
        }

        public Task<CommunicationResults> WriteReferenceResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            return modbus.WriteMultipleRegistersAsync(ip, slaveAddress, ReferenceResistanceAddress, new[]
            {
                (ushort)k7tm.ReferenceResistanceCH1.Value,
                (ushort)k7tm.ReferenceResistanceCH2.Value,
            }, cancelId);
        }

        /// <summary>
        /// The readings one measurement of the heater resistances takes per channel.
        /// </summary>
        public const int MeasurementCount = 10;

        public const int MeasurementIntervalMilliseconds = 1000;

        /// <summary>
        /// A repetition process: CancelRepetitionProcess ends it at once as canceled, also between
        /// two readings; a failed reading ends it with its result.
        /// </summary>
        public async Task<CommunicationResults<(List<double> CH1, List<double> CH2)>> MeasureHeaterResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            var token = BeginRepetition(cancelId);
            try
            {
                var readings = (CH1: new List<double>(), CH2: new List<double>());
                for (var i = 0; i < MeasurementCount; i++)
                {
                    if (i > 0)
                    {
                        try
                        {
                            await Task.Delay(MeasurementIntervalMilliseconds, token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                    if (token.IsCancellationRequested)
                    {
                        return CommunicationResults<(List<double>, List<double>)>.From(CommunicationResults.Canceled());
                    }
                    var reading = await ReadHeaterResistance(ip, slaveAddress, k7tm, cancelId);
                    if (reading.IsAnyErrorOccured)
                    {
                        return CommunicationResults<(List<double>, List<double>)>.From(reading);
                    }
                    readings.CH1.Add(reading.Option[0]);
                    readings.CH2.Add(reading.Option[1]);
                }
                return CommunicationResults<(List<double>, List<double>)>.Succeeded(readings);
            }
            finally
            {
                EndRepetition(cancelId, token);
            }
        }

        /// <summary>
        /// The heater resistance each channel measures now, in Ω: CH1, CH2.
        /// </summary>
        private async Task<CommunicationResults<double[]>> ReadHeaterResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId)
        {
            var results = await modbus.ReadHoldingRegistersAsync(ip, slaveAddress, HeaterResistanceAddress, HeaterResistanceCount, cancelId);
            if (results.IsAnyErrorOccured)
            {
                return CommunicationResults<double[]>.From(results);
            }
            return CommunicationResults<double[]>.Succeeded(results.Option
                .Select((raw, channel) => raw / Math.Pow(10, k7tm.GetReferenceResistance(channel).DecimalPlace)).ToArray());
        }
    }
}
