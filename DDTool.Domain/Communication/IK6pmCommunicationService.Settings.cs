using System.Net;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// The initial settings and the sensor registration. The device is in monitoring mode, sensor
    /// search mode or position adjustment mode; a command it cannot take in its present mode gets
    /// an exception reply (IsSucceeded with IsInvalidResponse).
    /// </summary>
    public partial interface IK6pmCommunicationService
    {
        /// <summary>
        /// Reads the initial settings from the device into k6pm.
        /// </summary>
        Task<CommunicationResults> ReadInitialSettings(IPAddress ip, K6pm k6pm, Guid cancelId);

        Task<CommunicationResults> WriteInitialSettings(IPAddress ip, K6pm k6pm, Guid cancelId);

        /// <summary>
        /// The device looks for the sensors connected to it.
        /// </summary>
        Task<CommunicationResults> MoveToSensorSearchMode(IPAddress ip, Guid cancelId);

        /// <summary>
        /// Sensor search mode from a registered state: the registration is cancelled first.
        /// </summary>
        Task<CommunicationResults> MoveToSensorSearchModeByRegistrationCancel(IPAddress ip, Guid cancelId);

        /// <summary>
        /// The device measures only the given sensor, so that it can be aimed.
        /// </summary>
        Task<CommunicationResults> MoveToSensorPositionAdjustmentMode(IPAddress ip, int sensorNo, Guid cancelId);

        /// <summary>
        /// The device registers the sensors its search found.
        /// </summary>
        Task<CommunicationResults> ReflectSensorSearchResult(IPAddress ip, Guid cancelId);

        Task<CommunicationResults> MoveToMonitoringMode(IPAddress ip, Guid cancelId);

        /// <summary>
        /// The device keeps the present aim of the given sensor.
        /// </summary>
        Task<CommunicationResults> RegisterSensorPosition(IPAddress ip, int sensorNo, Guid cancelId);

        /// <summary>
        /// Reads the state of one sensor into sensor (Status, IsValid and, for a SensorSegmentData,
        /// ComStatus); Option is the same object. keepConnection: the caller has opened the
        /// connection for cancelId with ConnectAsync.
        /// </summary>
        Task<CommunicationResults<ComDataBase>> ReadSensorData(K6pm k6pm, SensorStatus sensor, Guid cancelId, bool keepConnection);

        /// <summary>
        /// Which sensors are registered on the device: true per sensor number text ("1"…).
        /// </summary>
        Task<CommunicationResults<Dictionary<string, bool>>> ReadRegisterStatus(K6pm k6pm, Guid cancelId, bool keepConnection);

        /// <summary>
        /// The segment temperatures of the current sensor (k6pm.CurrentSensorNo), over the
        /// connection opened for cancelId.
        /// </summary>
        Task<CommunicationResults<SegmentTemp>> ReadCurrentSensorSegmentTempKeepingConnection(K6pm k6pm, Guid cancelId);

        /// <summary>
        /// The thermal image of the current sensor (k6pm.CurrentSensorNo), over the connection
        /// opened for cancelId.
        /// </summary>
        Task<CommunicationResults<CellTempList>> ReadCellTempListKeepingConnection(K6pm k6pm, Guid cancelId);
    }
}
