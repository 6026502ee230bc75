using System.Net;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Infrastructure.Communication
{
    public partial class K7ddCommunicationService
    {
        /// <summary>
        /// Holding registers of the memorized maximum values, one per channel of
        /// K7ddFeaturesSource.AllFeatures, as signed 16-bit integers.
        /// </summary>
        public const ushort MaxValuesAddress = 0x2200;

        /// <summary>
        /// Holding registers of the memorized minimum values, laid out as the maximum values.
        /// </summary>
        public const ushort MinValuesAddress = 0x2300;

        /// <summary>
        /// Writing ClearMaxMinValuesCommand here makes the device memorize anew.
        /// </summary>
        public const ushort ClearMaxMinValuesAddress = 0x2400;

        private const ushort ClearMaxMinValuesCommand = 1;

        private int communicationCount;

        public event EventHandler? OnIsInCommunicationProcessChenged;

        public bool IsInCommunicationProcess => communicationCount > 0;

        public Task<CommunicationResults<(List<double> minValues, List<double> maxValues)>> ReadMaxMinValues(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId)
        {
            return RunInCommunicationProcess(async () =>
            {
                var count = (ushort)K7ddFeaturesSource.AllFeatures.Count;
                var max = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, MaxValuesAddress, count, cancelId);
                if (max.IsAnyErrorOccured) { return CommunicationResults<(List<double>, List<double>)>.From(max); }
                var min = await modbus.ReadHoldingRegistersAsync(ipAddress, slaveAddress, MinValuesAddress, count, cancelId);
                if (min.IsAnyErrorOccured) { return CommunicationResults<(List<double>, List<double>)>.From(min); }

                var features = K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod);
                List<double> ToValues(ushort[] registers) =>
                    features.Select(f => f.ToValue((short)registers[K7ddFeaturesSource.GetChannelIndex(f)])).ToList();
                return CommunicationResults<(List<double>, List<double>)>.Succeeded((ToValues(min.Option), ToValues(max.Option)));
            });
        }

        public Task<CommunicationResults> ClearMaxMinValues(IPAddress ipAddress, byte slaveAddress, Guid cancelId)
        {
            return RunInCommunicationProcess(() => modbus.WriteSingleRegisterAsync(ipAddress, slaveAddress, ClearMaxMinValuesAddress, ClearMaxMinValuesCommand, cancelId));
        }

        /// <summary>
        /// Runs a call with IsInCommunicationProcess true, raising the change event at its start and
        /// end.
        /// </summary>
        private async Task<T> RunInCommunicationProcess<T>(Func<Task<T>> communication)
        {
            Interlocked.Increment(ref communicationCount);
            OnIsInCommunicationProcessChenged?.Invoke(this, EventArgs.Empty);
            try
            {
                return await communication();
            }
            finally
            {
                Interlocked.Decrement(ref communicationCount);
                OnIsInCommunicationProcessChenged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
