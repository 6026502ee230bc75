/*
 * Registers a K7tm channel's reference resistance as the mean of measured resistances, changing
 * only the in-memory device.
 */
using DDTool.Application.DataFile;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.ReferenceRegistanceRegistrationService
{
    public class ReferenceRegistanceRegistrationService : IReferenceRegistanceRegistrationService
    {
        private readonly IProjectService projectService;

        private readonly IDataFileService dataFileService;

        public ReferenceRegistanceRegistrationService(IProjectService projectService, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.dataFileService = dataFileService;
        }

        public bool RegisterReferenceResistance(K7tm k7tm, int channelIndex, IEnumerable<double> resistances)
        {
            // The sequence is copied once, so it is enumerated a single time for both the count
            // and the mean.
            var values = resistances.ToList();
            if (values.Count == 0)
            {
                // Average would throw on an empty list, so an empty input returns here and changes
                // nothing.
                return false;
            }
            // For example, 100.2, 100.4 and 100.6 Ω set 100.4 Ω.
            k7tm.GetReferenceResistance(channelIndex).SetValue(values.Average());
            return true;
        }
    }
}
