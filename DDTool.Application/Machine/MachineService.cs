using DDTool.Application.Project;

namespace DDTool.Application.Machine
{
    public class MachineService : IMachineService
    {
        private readonly IProjectService projectService;

        public MachineService(IProjectService projectService)
        {
            this.projectService = projectService;
        }
    }
}
