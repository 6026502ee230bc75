using System.Net;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Communication
{
    public partial interface IK7ddCommunicationService
    {
        /// <summary>
        /// True while a call of this service talks to a device.
        /// </summary>
        bool IsInCommunicationProcess { get; }

        /// <summary>
        /// Raised when IsInCommunicationProcess changes.
        /// </summary>
        event EventHandler? OnIsInCommunicationProcessChenged;

        /// <summary>
        /// Reads the minimum and maximum values the device has memorized for each feature of
        /// K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod), in that order.
        /// </summary>
        Task<CommunicationResults<(List<double> minValues, List<double> maxValues)>> ReadMaxMinValues(IPAddress ipAddress, byte slaveAddress, K7dd k7dd, Guid cancelId);

        /// <summary>
        /// Makes the device start memorizing its minimum and maximum values anew.
        /// </summary>
        Task<CommunicationResults> ClearMaxMinValues(IPAddress ipAddress, byte slaveAddress, Guid cancelId);
    }
}
