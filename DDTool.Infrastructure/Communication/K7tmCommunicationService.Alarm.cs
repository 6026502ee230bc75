/*
 * Reads and writes the K7TM alarm settings channel by channel, with one request per channel at
 * that channel's block address. Register i of a block maps to the i-th alarm parameter of the
 * channel. Both loops stop at the first failed request and return its result.
 */
using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7tmCommunicationService
    {
        // Register map of the alarm settings: one block per channel, CH1 first, each holding the raw
        // values of K7tmChannelParameter.GetAlarmParameters() in that order (deterioration warning,
        // deterioration critical, change rate, burnout voltage, burnout current).
        private const ushort AlarmSettingsCh1Address = 0x3000;

        private const ushort AlarmSettingsChannelStride = 0x10;

        private const ushort AlarmSettingsCountPerChannel = 5;

        public async Task<CommunicationResults> ReadAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7tm device, Guid cancelId)
        {
            // With no channels the loop never runs and this plain success is returned; otherwise
            // the last channel's read result is returned.
            CommunicationResults result = CommunicationResults.Succeeded();
            for (var channel = 0; channel < device.ChannelParameters.Length; channel++)
            {
                var read = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, GetAlarmSettingsAddress(channel), AlarmSettingsCountPerChannel, cancelId);
                // Channels before a failed read are already updated; later ones keep their values.
                if (read.IsAnyErrorOccured) { return read; }
                var parameters = device.ChannelParameters[channel].GetAlarmParameters();
                for (var i = 0; i < parameters.Length; i++)
                {
                    parameters[i].SetValue(read.Option[i]);
                }
                result = read;
            }
            return result;
        }

        public async Task<CommunicationResults> WriteAlarmSettings(IPAddress ipAddress, byte slaveAddress, K7tm device, Guid cancelId)
        {
            CommunicationResults result = CommunicationResults.Succeeded();
            for (var channel = 0; channel < device.ChannelParameters.Length; channel++)
            {
                var values = device.ChannelParameters[channel].GetAlarmParameters().Select(x => (ushort)x.Value).ToArray();
                result = await modbus.WriteMultipleRegistersAsync(ipAddress, slaveAddress, GetAlarmSettingsAddress(channel), values, cancelId);
                // Channels before a failed write have already been sent to the unit; later ones
                // are not sent.
                if (result.IsAnyErrorOccured) { return result; }
            }
            return result;
        }

        /// <summary>
        /// Blocks are AlarmSettingsChannelStride apart, e.g. channel 1 (CH2) → 0x3000 + 1 × 0x10 =
        /// 0x3010.
        /// </summary>
        private static ushort GetAlarmSettingsAddress(int channel) => (ushort)(AlarmSettingsCh1Address + channel * AlarmSettingsChannelStride);
    }
}
