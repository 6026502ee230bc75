/*
 * Keeps a machine's normal data and each abnormal condition's data, both in the model and as data
 * files in the project folders. Raw captures are first turned into values through the device's
 * feature list; file data comes from the data file service. Both kinds go through private methods
 * that write the file, then set the model, then raise NormalAndAbnormalDataRegistered only when
 * the other side is also present. Unregistering clears the model, deletes the file if there is
 * one, and raises the matching event. An unknown pair Id throws ArgumentException through GetPair.
 */
using DDTool.Application.DataFile;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.MachineConditionData
{
    public partial class MachineConditionDataService : IMachineConditionDataService
    {
        private readonly IProjectService projectService;

        private readonly IDataFileService dataFileService;

        public MachineConditionDataService(IProjectService projectService, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.dataFileService = dataFileService;
        }

        public event EventHandler<MachineConditionDataEventArgs>? NormalAndAbnormalDataRegistered;

        public event EventHandler<MachineConditionDataEventArgs>? NormalDataUnregistered;

        public event EventHandler<MachineConditionDataEventArgs>? AbnormnalDataUnregistered;

        public string GetNormalMachineConditionDataPath(Guid machineAndDeviceId)
        {
            // The file name is fixed for each pair, so registering again overwrites the same file.
            return Path.Combine(projectService.Project.GetNormalFolderPath(machineAndDeviceId), "NormalData." + DataFileService.dataFileExtension);
        }

        public string GetAbnormalMachineConditionDataPath(Guid machineAndDeviceId, Guid abnormalConditionId)
        {
            return Path.Combine(projectService.Project.GetAbnormalFolderPath(machineAndDeviceId, abnormalConditionId), "AbnormalData." + DataFileService.dataFileExtension);
        }

        public void RegisterNormalData(Guid machineAndDeviceId, List<List<short>> data, DateTime capturedAt)
        {
            // The conversion needs the pair's K7dd device, so an unknown pair or another device
            // type throws before anything is written.
            RegisterNormalData(machineAndDeviceId, ToDataSet(machineAndDeviceId, data, capturedAt));
        }

        public void RegisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId, List<List<short>> data, DateTime capturedAt)
        {
            RegisterAbnormalData(machineAndDeviceId, abnormalConditionId, ToDataSet(machineAndDeviceId, data, capturedAt));
        }

        public void RegisterNormalDataFromFile(Guid machineAndDeviceId, string filePath)
        {
            // A read failure throws before the model or the file changes, so earlier data stays
            // registered.
            RegisterNormalData(machineAndDeviceId, dataFileService.ReadMachineConditionDataFile(filePath));
        }

        public void RegisterAbnormalDataFromFile(Guid machineAndDeviceId, Guid abnormalConditionId, string filePath)
        {
            RegisterAbnormalData(machineAndDeviceId, abnormalConditionId, dataFileService.ReadMachineConditionDataFile(filePath));
        }

        public void UnregisterNormalData(Guid machineAndDeviceId)
        {
            GetPair(machineAndDeviceId).Machine.NormalMachineConditionData = null;
            DeleteFile(GetNormalMachineConditionDataPath(machineAndDeviceId));
            // The event is raised even when no data file existed.
            NormalDataUnregistered?.Invoke(this, new(machineAndDeviceId, null));
        }

        public void UnregisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId)
        {
            // Precondition: the condition belongs to this pair's machine.
            var condition = GetPair(machineAndDeviceId).Machine.AbnormalConditions.GetItem(abnormalConditionId)!;
            condition.Data = null;
            DeleteFile(GetAbnormalMachineConditionDataPath(machineAndDeviceId, abnormalConditionId));
            AbnormnalDataUnregistered?.Invoke(this, new(machineAndDeviceId, abnormalConditionId));
        }

        private void RegisterNormalData(Guid machineAndDeviceId, MachineConditionDataSet dataSet)
        {
            var machine = GetPair(machineAndDeviceId).Machine;
            // The file is written before the model is set, so a failed write leaves the previous
            // data in the model.
            dataFileService.WriteMachineConditionDataFile(GetNormalMachineConditionDataPath(machineAndDeviceId), dataSet);
            machine.NormalMachineConditionData = dataSet;
            // Each condition counts by its own classification: a ChannelValue condition with
            // minimum and maximum values also fires the event. The event carries a null condition
            // Id.
            if (machine.AbnormalConditions.Items.Any(c => c.IsAbnormalDataRegistered))
            {
                NormalAndAbnormalDataRegistered?.Invoke(this, new(machineAndDeviceId, null));
            }
        }

        private void RegisterAbnormalData(Guid machineAndDeviceId, Guid abnormalConditionId, MachineConditionDataSet dataSet)
        {
            var machine = GetPair(machineAndDeviceId).Machine;
            var condition = machine.AbnormalConditions.GetItem(abnormalConditionId)!;
            dataFileService.WriteMachineConditionDataFile(GetAbnormalMachineConditionDataPath(machineAndDeviceId, abnormalConditionId), dataSet);
            condition.Data = dataSet;
            // Only this machine's normal data is checked; the event names the condition just
            // registered.
            if (machine.IsNormalDataRegistered)
            {
                NormalAndAbnormalDataRegistered?.Invoke(this, new(machineAndDeviceId, abnormalConditionId));
            }
        }

        /// <summary>
        /// The values of the capture: each raw value × 10^-DecimalPlace of its feature.
        /// </summary>
        private MachineConditionDataSet ToDataSet(Guid machineAndDeviceId, List<List<short>> data, DateTime capturedAt)
        {
            // Zip drops extra raw lists and also drops features that have no list. For example,
            // with 10 features and 8 lists, the data set holds 8 items.
            var k7dd = (K7dd)GetPair(machineAndDeviceId).MonitoringDevice;
            return new MachineConditionDataSet
            {
                CapturedAt = capturedAt,
                Items = K7ddFeaturesSource.GetFeatures(k7dd.WiringMethod)
                    .Zip(data, (features, raw) => new FeaturesData(features, raw.Select(features.ToValue).ToList()))
                    .ToList(),
            };
        }

        private MachineAndMonitoringDevice GetPair(Guid machineAndDeviceId)
        {
            // The project's collection is searched on every call, with no caching.
            return projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId)
                ?? throw new ArgumentException("No such machine and device.", nameof(machineAndDeviceId));
        }

        private static void DeleteFile(string path)
        {
            // A missing file is not an error, so unregistering twice does not throw.
            if (File.Exists(path)) { File.Delete(path); }
        }
    }
}
