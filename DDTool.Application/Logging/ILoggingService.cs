using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.Logging
{
    public interface ILoggingService
    {
        /// <summary>
        /// True from PrepareBeforeLogging until StopLogging.
        /// </summary>
        bool IsProcessing { get; }

        /// <summary>
        /// Whether the service may read the device and append to its series (true until set
        /// otherwise); a poll waits while it is false.
        /// </summary>
        (IMonitoringDevice device, bool canContinue) CanContinue { set; }

        /// <summary>
        /// Raised when IsProcessing changes.
        /// </summary>
        event EventHandler? OnIsProcessingChenged;

        /// <summary>
        /// Raised after every poll of a device, from the polling thread; isUpdated is whether the
        /// poll appended data (false when the device did not answer).
        /// </summary>
        event EventHandler<(IMonitoringDevice targetDevice, bool isUpdated)>? OnLoggingDataUpdated;

        /// <summary>
        /// Whether GetLoggingTargetMachineAndDevices is not empty.
        /// </summary>
        bool HasLoggingTarget();

        /// <summary>
        /// The project's pairs whose device has completed its basic settings, in project order:
        /// the same instances on every call.
        /// </summary>
        List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices();

        /// <summary>
        /// The devices of GetLoggingTargetMachineAndDevices.
        /// </summary>
        List<IMonitoringDevice> GetLoggingTargetDevices();

        /// <summary>
        /// Starts a logging run of the devices: empty series, a new data file per device, and
        /// IsProcessing true.
        /// </summary>
        void PrepareBeforeLogging(List<IMonitoringDevice> targetDevices);

        /// <summary>
        /// Polls the device at the interval until StopLogging and returns the result of the last
        /// poll; returns earlier, with an OutOfMemoryException as Option, when memory runs short.
        /// </summary>
        Task<CommunicationResults<Exception>> StartLogging(IMonitoringDevice device, TimeSpan interval);

        /// <summary>
        /// Ends every device's polling; IsProcessing is false when it returns.
        /// </summary>
        void StopLogging();

        bool NeedLoggingIntervalPrecaution(K7ddLoggingIntervals interval);

        bool NeedLoggingIntervalPrecaution(K6cmLoggingIntervals interval);

        /// <summary>
        /// Makes the picked features the logging targets of the K7DD: the voltage, then the current,
        /// then the power and frequency features.
        /// </summary>
        void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> powerAndFrequencyFeatures);

        /// <summary>
        /// Makes the picked features the logging targets of the K7DD, in the order given.
        /// </summary>
        void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> pickedFeatures);

        /// <summary>
        /// The folder of the device's logging data files: &lt;project folder&gt;/Logging/&lt;device id&gt;;
        /// null while no project is open.
        /// </summary>
        string? GetLoggingDataLocation(IMonitoringDevice device);

        /// <summary>
        /// Whether the folder of GetLoggingDataLocation exists.
        /// </summary>
        bool LoggingDataLocationExisted(IMonitoringDevice device);
    }
}
