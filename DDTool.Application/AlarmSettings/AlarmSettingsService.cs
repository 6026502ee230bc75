/*
 * Turns features analysis results into the alarms of a machine and monitoring device pair found in
 * the current project. It replaces the K7DD's whole alarm list and marks the pair's alarm settings
 * as coming from the features analysis.
 */
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Project;
using DDTool.Domain.AlarmSettings;
using DDTool.Domain.MonitoringDevice.K7DD;

namespace DDTool.Application.AlarmSettings
{
    public class AlarmSettingsService : IAlarmSettingsService
    {
        private readonly IProjectService projectService;

        public AlarmSettingsService(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        public void SetAlarmInfos(Guid machineAndDeviceId, IEnumerable<FeaturesAnalysisResult> results)
        {
            var pair = projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
            // A missing pair, or a device that is not a K7DD, returns before anything is touched,
            // so AlarmSettingsType also stays as it was.
            if (pair?.MonitoringDevice is not K7dd k7dd) { return; }
            k7dd.AlarmInfos = results
                .DistinctBy(r => r.Features.Symbol)
                .Select(r => new AlarmInfo(r.Features, r.DecimalPlace, r.AlarmClassification,
                    r.AdjustedAlarmThresholds.WarningLevel, r.AdjustedAlarmThresholds.CriticalLevel,
                    r.AdjustedAlarmThresholds.Min, r.AdjustedAlarmThresholds.Max))
                .ToList();
            pair.AlarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.FeaturesAnalysis;
        }
    }
}
