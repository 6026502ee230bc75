using DDTool.Application.DataFile;
using DDTool.Application.Project;

namespace DDTool.Application.MachineConditionData
{
    public class MachineConditionDataService : IMachineConditionDataService
    {
        private readonly IProjectService projectService;

        private readonly IDataFileService dataFileService;

        public MachineConditionDataService(IProjectService projectService, IDataFileService dataFileService)
        {
            this.projectService = projectService;
            this.dataFileService = dataFileService;
        }
    }
}
