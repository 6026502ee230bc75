using DDTool.Application.DataFile;
using DDTool.Application.Machine;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;

namespace DDTool.Application.DigitalMaintenanceLog
{
    /// <summary>
    /// A capture of the log is machine-condition data registered after the normal data: each
    /// registration of abnormal machine-condition data of a condition while the machine's normal data
    /// is registered (IMachineConditionDataService.NormalAndAbnormalDataRegistered) adds that data set
    /// to the machine's log, kept with the project. The log keeps it when the data is later replaced.
    /// </summary>
    public class DigitalMaintenanceLogService : IDigitalMaintenanceLogService
    {
        private readonly IProjectService projectService;

        private readonly IDataFileService dataFileService;

        private readonly IMachineService machineService;

        private readonly IMachineConditionDataService machineConditionDataService;

        public DigitalMaintenanceLogService(IProjectService projectService, IDataFileService dataFileService, IMachineService machineService, IMachineConditionDataService machineConditionDataService)
        {
            this.projectService = projectService;
            this.dataFileService = dataFileService;
            this.machineService = machineService;
            this.machineConditionDataService = machineConditionDataService;
            machineConditionDataService.NormalAndAbnormalDataRegistered += (s, e) => AddCapture(e);
        }

        public List<Machine.Machine> GetTargets()
        {
            return projectService.Project.MachineAndMonitoringDevices.Items
                .Select(p => p.Machine)
                .Where(m => m.IsNormalDataRegistered && m.AbnormalConditions.Items.Any(c => c.IsAbnormalDataRegistered))
                .ToList();
        }

        public DigitalMaintenanceLog GetDigitalMaintenanceLog(Guid machineId)
        {
            var machine = GetMachine(machineId);
            return new DigitalMaintenanceLog(
                machine.DigitalMaintenanceLogCaptures.Select(c => c.CapturedAt).ToList(),
                machine.DigitalMaintenanceLogCaptures.Select(c => GetProgress(machine, c)).ToList(),
                machine.DigitalMaintenanceLogMemos);
        }

        public void DeleteData(Guid machineId, int index)
        {
            var machine = GetMachine(machineId);
            machine.DigitalMaintenanceLogCaptures.RemoveAt(index);
            machine.DigitalMaintenanceLogMemos.RemoveAt(index);
        }

        /// <summary>
        /// The progress of a capture against the first abnormal condition of the machine whose
        /// abnormal data is registered: the mean, over the features selected in its analysis results,
        /// of (c − n) / (a − n), where n and a are the means of the result's NormalData and
        /// AbnormalData and c the mean of the capture's values of the same feature (Symbol). So the
        /// normal data gives 0 and the abnormal data 1; values are not clamped. 0 when no such
        /// feature is left.
        /// </summary>
        private static double GetProgress(Machine.Machine machine, MachineConditionDataSet capture)
        {
            var condition = machine.AbnormalConditions.Items.FirstOrDefault(c => c.IsAbnormalDataRegistered);
            var ratios = new List<double>();
            foreach (var result in condition?.FeaturesAnalysisResults.Items ?? [])
            {
                var values = capture.Items.FirstOrDefault(i => i.Features.Symbol == result.Features.Symbol)?.Values;
                if (!result.IsSelected || result.NormalData is not { Count: > 0 } normal || result.AbnormalData is not { Count: > 0 } abnormal || values is not { Count: > 0 }) { continue; }
                var n = normal.Average();
                var a = abnormal.Average();
                if (a != n) { ratios.Add((values.Average() - n) / (a - n)); }
            }
            return ratios.Count == 0 ? 0 : ratios.Average();
        }

        /// <summary>
        /// Inserts the abnormal data just registered after the captures that are not later, with an
        /// empty memo. A registration of the normal data adds nothing.
        /// </summary>
        private void AddCapture(MachineConditionDataEventArgs e)
        {
            if (e.AbnormalConditionId is not Guid abnormalConditionId) { return; }
            var machine = GetMachine(e.MachineAndDeviceId);
            var data = machine.AbnormalConditions.GetItem(abnormalConditionId)!.Data!;
            var index = machine.DigitalMaintenanceLogCaptures.Count(c => c.CapturedAt <= data.CapturedAt);
            machine.DigitalMaintenanceLogCaptures.Insert(index, data);
            machine.DigitalMaintenanceLogMemos.Insert(index, string.Empty);
        }

        private Machine.Machine GetMachine(Guid machineId)
        {
            return projectService.Project.MachineAndMonitoringDevices.GetItem(machineId)!.Machine;
        }
    }
}
