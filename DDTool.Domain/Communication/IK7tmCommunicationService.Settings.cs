using System.Net;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Domain.Communication
{
    public partial interface IK7tmCommunicationService
    {
        /// <summary>
        /// Reads the initial settings from the device into k7tm.
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);

        Task<CommunicationResults> WriteInitialSettings(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);

        /// <summary>
        /// Reads the reference resistances of both channels from the device into k7tm.
        /// </summary>
        Task<CommunicationResults> ReadReferenceResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);

        Task<CommunicationResults> WriteReferenceResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);

        /// <summary>
        /// The heater resistance each channel measures now, in Ω: CH1, CH2.
        /// </summary>
        Task<CommunicationResults<double[]>> ReadHeaterResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);
    }
}
