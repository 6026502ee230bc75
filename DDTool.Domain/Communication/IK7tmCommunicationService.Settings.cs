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
        /// Reads the heater resistance each channel measures, in Ω, a number of times one after
        /// another: the readings of CH1 and of CH2.
        /// </summary>
        Task<CommunicationResults<(List<double> CH1, List<double> CH2)>> MeasureHeaterResistance(IPAddress ip, byte slaveAddress, K7tm k7tm, Guid cancelId);
    }
}
