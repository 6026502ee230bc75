using DDTool.Application.DataFile;
using DDTool.Application.Project;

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
    }
}
