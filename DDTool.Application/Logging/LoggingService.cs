using System.Collections.Concurrent;
using DDTool.Application.Config;
using DDTool.Application.DataFile;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.Analysis;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.Logging
{
    /// <summary>
    /// Logging of every pair whose device has completed its basic settings: each device is polled
    /// through its family's communication service at its own interval, the first poll at once.
    /// A poll appends to the device's series and a row to the data file of the run, one file per
    /// run and device, named after the start time, in GetLoggingDataLocation(device). A device that
    /// does not answer is polled again at its next tick; the other devices go on.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        /// <summary>
        /// The folder of the logging data in the project folder.
        /// </summary>
        public const string LoggingFolderName = "Logging";

        /// <summary>
        /// The free memory (total memory available minus the memory load at the last garbage
        /// collection) under which a poll reports an OutOfMemoryException and ends the logging of
        /// its device.
        /// </summary>
        public const long LowFreeMemoryMegaBytes = 100;

        /// <summary>
        /// How often a poll waiting for CanContinue looks at it again.
        /// </summary>
        private const int CanContinueWaitMilliseconds = 20;

        private readonly IProjectService projectService;

        private readonly IUserConfigService userConfigService;

        private readonly CommunicationServiceContainer communicationServiceContainer;

        private readonly IDataFileService dataFileService;

        private readonly ConcurrentDictionary<Guid, bool> canContinues = new();

        private readonly ConcurrentDictionary<Guid, string> dataFilePaths = new();

        private CancellationTokenSource cancellation = new();

        /// <summary>
        /// The cancel id of the requests of the run; StopLogging cancels them.
        /// </summary>
        private Guid cancelId = Guid.NewGuid();

        public LoggingService(IProjectService projectService, IUserConfigService userConfigService, CommunicationServiceContainer communicationServiceContainer, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.userConfigService = userConfigService;
            this.communicationServiceContainer = communicationServiceContainer;
            this.dataFileService = dataFileService;
        }

        public event EventHandler? OnIsProcessingChenged;

        public event EventHandler<(IMonitoringDevice targetDevice, bool isUpdated)>? OnLoggingDataUpdated;

        public bool IsProcessing { get; private set; }

        public (IMonitoringDevice device, bool canContinue) CanContinue
        {
            set => canContinues[value.device.Id] = value.canContinue;
        }

        public bool HasLoggingTarget()
        {
            return GetLoggingTargetMachineAndDevices().Count > 0;
        }

        public List<MachineAndMonitoringDevice> GetLoggingTargetMachineAndDevices()
        {
            return projectService.Project.MachineAndMonitoringDevices.Items.Where(i => i.MonitoringDevice.IsBasicSettingsCompleted).ToList();
        }

        public List<IMonitoringDevice> GetLoggingTargetDevices()
        {
            return GetLoggingTargetMachineAndDevices().Select(i => i.MonitoringDevice).ToList();
        }

        public string? GetLoggingDataLocation(IMonitoringDevice device)
        {
            var project = projectService.Project;
            return project.FolderName == string.Empty ? null : Path.Combine(project.FolderPath, LoggingFolderName, device.Id.ToString());
        }

        public bool LoggingDataLocationExisted(IMonitoringDevice device)
        {
            var location = GetLoggingDataLocation(device);
            return location != null && Directory.Exists(location);
        }

        /// <summary>
        /// The data file starts with a line "DateTime", the feature names, the status names.
        /// </summary>
        public void PrepareBeforeLogging(List<IMonitoringDevice> targetDevices)
        {
            cancellation = new CancellationTokenSource();
            cancelId = Guid.NewGuid();
            var fileName = $"{DateTime.Now:yyyyMMdd_HHmmss}.{DataFileService.dataFileExtension}";
            foreach (var device in targetDevices)
            {
                canContinues[device.Id] = true;
                device.ClearLoggingData();
                dataFilePaths.TryRemove(device.Id, out _);
                var location = GetLoggingDataLocation(device);
                if (location == null)
                {
                    continue;
                }
                var filePath = Path.Combine(location, fileName);
                dataFileService.WriteLoggingDataFileHeader(filePath, device.GetLoggingFeatures().Select(f => f.Name).Concat(device.GetLoggingTargetStatusNames()));
                dataFilePaths[device.Id] = filePath;
            }
            SetIsProcessing(true);
        }

        /// <summary>
        /// A zero or negative interval polls nothing: the result has an
        /// ArgumentOutOfRangeException as Option. The result of a poll that failed has no Option.
        /// </summary>
        public async Task<CommunicationResults<Exception>> StartLogging(IMonitoringDevice device, TimeSpan interval)
        {
            if (interval <= TimeSpan.Zero)
            {
                return new CommunicationResults<Exception> { Option = new ArgumentOutOfRangeException(nameof(interval), interval, "The logging interval must be positive.") };
            }
            var token = cancellation.Token;
            var runCancelId = cancelId;
            var results = CommunicationResults<Exception>.Succeeded(null!);
            using var timer = new PeriodicTimer(interval);
            try
            {
                do
                {
                    await WaitForCanContinue(device, token);
                    var read = await ReadLoggingValues(device, runCancelId);
                    var timeStamp = DateTime.Now;
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    if (read.IsAnyErrorOccured)
                    {
                        results = CommunicationResults<Exception>.From(read);
                        OnLoggingDataUpdated?.Invoke(this, (device, false));
                        continue;
                    }
                    await WaitForCanContinue(device, token);
                    device.AddLoggingData(timeStamp, read.Option.FeatureValues, read.Option.StatusValues);
                    if (dataFilePaths.TryGetValue(device.Id, out var filePath))
                    {
                        dataFileService.AppendLoggingDataFileRow(filePath, timeStamp, read.Option);
                    }
                    results = CommunicationResults<Exception>.Succeeded(null!);
                    OnLoggingDataUpdated?.Invoke(this, (device, true));
                    if (IsMemoryLow())
                    {
                        return CommunicationResults<Exception>.Succeeded(new OutOfMemoryException());
                    }
                }
                while (await timer.WaitForNextTickAsync(token));
            }
            catch (OperationCanceledException)
            {
            }
            catch (OutOfMemoryException e)
            {
                return CommunicationResults<Exception>.Succeeded(e);
            }
            return results;
        }

        public void StopLogging()
        {
            cancellation.Cancel();
            communicationServiceContainer.GetItem<IModbusCommunicationService>().Cancel(cancelId);
            SetIsProcessing(false);
        }

        /// <summary>
        /// The shortest interval, five seconds, gives a warning.
        /// </summary>
        public bool NeedLoggingIntervalPrecaution(K7ddLoggingIntervals interval)
        {
            return interval == K7ddLoggingIntervals.Five_Seconds;
        }

        /// <summary>
        /// The shortest interval, five seconds, gives a warning.
        /// </summary>
        public bool NeedLoggingIntervalPrecaution(K6cmLoggingIntervals interval)
        {
            return interval == K6cmLoggingIntervals.Five_Seconds;
        }

        public void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> voltageFeatures, IEnumerable<IFeatures> currentFeatures, IEnumerable<IFeatures> powerAndFrequencyFeatures)
        {
            UpdateLoggingTargetFeatures(loggingInfo, k7dd, voltageFeatures.Concat(currentFeatures).Concat(powerAndFrequencyFeatures));
        }

        /// <summary>
        /// The K7DD features with the symbols of the picked ones become the logging targets; the
        /// series of the features that stay are kept. No feature is shown any more
        /// (ShownFeaturesIndexes empty), since the shown indexes were positions in the earlier list.
        /// </summary>
        public void UpdateLoggingTargetFeatures(LoggingInfo loggingInfo, K7dd k7dd, IEnumerable<IFeatures> pickedFeatures)
        {
            k7dd.LoggingTargetK7ddFeaturesInfo = pickedFeatures.Select(f => K7ddFeaturesSource.GetFeatures(f.Symbol.Body)).OfType<K7ddFeatures>().ToList();
            k7dd.UpdateLoggingTargetFeaturesSeries();
            loggingInfo.ShownFeaturesIndexes = new List<int>();
        }

        private void SetIsProcessing(bool isProcessing)
        {
            IsProcessing = isProcessing;
            OnIsProcessingChenged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Waits while the device's CanContinue is false; throws OperationCanceledException when
        /// the logging stops meanwhile.
        /// </summary>
        private async Task WaitForCanContinue(IMonitoringDevice device, CancellationToken token)
        {
            while (!canContinues.GetValueOrDefault(device.Id, true))
            {
                await Task.Delay(CanContinueWaitMilliseconds, token);
            }
            token.ThrowIfCancellationRequested();
        }

        private Task<CommunicationResults<LoggingValues>> ReadLoggingValues(IMonitoringDevice device, Guid cancelId)
        {
            return device switch
            {
                K7dd k7dd => communicationServiceContainer.GetItem<IK7ddCommunicationService>().ReadLoggingValues(k7dd, cancelId),
                K7tm k7tm => communicationServiceContainer.GetItem<IK7tmCommunicationService>().ReadLoggingValues(k7tm, cancelId),
                K7ge k7ge => communicationServiceContainer.GetItem<IK7geCommunicationService>().ReadLoggingValues(k7ge, cancelId),
                K6cm k6cm => communicationServiceContainer.GetItem<IK6cmCommunicationService>().ReadLoggingValues(k6cm, cancelId),
                K6pm k6pm => communicationServiceContainer.GetItem<IK6pmCommunicationService>().ReadLoggingValues(k6pm, cancelId),
                _ => throw new NotSupportedException($"{device.GetType().Name} cannot be logged."),
            };
        }

        /// <summary>
        /// Whether the free memory at the last garbage collection is under LowFreeMemoryMegaBytes
        /// (false before the first collection).
        /// </summary>
        private static bool IsMemoryLow()
        {
            var info = GC.GetGCMemoryInfo();
            return info.TotalAvailableMemoryBytes > 0 && info.TotalAvailableMemoryBytes - info.MemoryLoadBytes < LowFreeMemoryMegaBytes * 1024 * 1024;
        }
    }
}
