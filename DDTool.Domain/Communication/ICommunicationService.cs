using System.Net;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// What the communication service of every device family offers: cancelling, and the capture
    /// of the device log (a K7DD job; the other families refuse it). Every call runs under a cancel
    /// id; a cancel stops what runs under the id at that moment and leaves no mark on later calls.
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Stops the single call running under the id; it ends as canceled. Does nothing when no
        /// call runs.
        /// </summary>
        void Cancel(Guid cancelId);

        /// <summary>
        /// Stops a repeating process under the id (a wait for the log buffer, a sequential read):
        /// the running step and the next steps of it end as canceled. Does nothing when none runs.
        /// </summary>
        void CancelRepetitionProcess(Guid cancelId);

        /// <summary>
        /// Makes the running waits for a full log buffer end at once as succeeded. Does nothing
        /// when no wait runs.
        /// </summary>
        void FinishWaitLogProcess();

        /// <summary>
        /// Puts the unit in a fixed state for the capture of the given log kind.
        /// </summary>
        Task<CommunicationResults> PrepareForLogCapture(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId);

        /// <summary>
        /// Tells the unit to start filling its log buffer with the given log kind.
        /// </summary>
        Task<CommunicationResults> StartDeviceLog(IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId);

        /// <summary>
        /// Tells the unit to stop collecting its log; succeeds as well when nothing is collected.
        /// </summary>
        Task<CommunicationResults> StopDeviceLog(IPAddress ipAddress, byte slaveAddress, Guid cancelId);

        /// <summary>
        /// Polls the unit until its log buffer is full (IsBufferFull true), FinishWaitLogProcess is
        /// called (IsBufferFull false) or the unit ends the collection in an error (DeviceStatus
        /// describes it). A repetition process: CancelRepetitionProcess ends it as canceled.
        /// </summary>
        Task<CommunicationResults<(bool IsBufferFull, IDeviceStatus? DeviceStatus)>> WaitLogBufferFull(IPAddress ipAddress, byte slaveAddress, Guid cancelId);

        /// <summary>
        /// One step of the sequential read of the device log into the model: the first call reads
        /// the log size and sets TotalCount, each further call reads the next block of at most 125
        /// samples of one feature's channel into Data. A repetition process.
        /// </summary>
        Task<CommunicationResults> ReadMachineConditionData(SequentialReadModel model, IPAddress ipAddress, byte slaveAddress, LogTypes logType, Guid cancelId);

        /// <summary>
        /// Whether the sequential read goes on: the last step ended without error and samples remain.
        /// </summary>
        bool CanRepeatReadingDeviceLog(CommunicationResults results, SequentialReadModel model);
    }
}
