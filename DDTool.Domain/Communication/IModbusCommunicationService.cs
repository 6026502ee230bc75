using System.Net;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// Modbus TCP access to a device: the unit id is the device's slave address. Every call runs
    /// under a cancel id; Cancel stops the calls running under it.
    /// </summary>
    public interface IModbusCommunicationService
    {
        /// <summary>
        /// Sends one request made of the function code and the data bytes; Option is the reply
        /// (unit id first) as upper-case hex text, empty when no reply came. An exception reply is
        /// an invalid response.
        /// </summary>
        Task<CommunicationResults<string>> SendAsync(IPAddress ipAddress, byte unitId, byte functionCode, byte[] data, Guid cancelId);

        /// <summary>
        /// Function code 03.
        /// </summary>
        Task<CommunicationResults<ushort[]>> ReadHoldingRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort count, Guid cancelId);

        /// <summary>
        /// Function code 06.
        /// </summary>
        Task<CommunicationResults> WriteSingleRegisterAsync(IPAddress ipAddress, byte unitId, ushort address, ushort value, Guid cancelId);

        /// <summary>
        /// Function code 16.
        /// </summary>
        Task<CommunicationResults> WriteMultipleRegistersAsync(IPAddress ipAddress, byte unitId, ushort address, ushort[] values, Guid cancelId);

        /// <summary>
        /// Opens the connection to the device and keeps it open between calls until Disconnect with
        /// the same id; true when connected.
        /// </summary>
        Task<bool> ConnectAsync(IPAddress ipAddress, Guid cancelId);

        void Disconnect(IPAddress ipAddress, Guid cancelId);

        /// <summary>
        /// Stops the calls running under the id; does nothing when none runs.
        /// </summary>
        void Cancel(Guid cancelId);
    }
}
