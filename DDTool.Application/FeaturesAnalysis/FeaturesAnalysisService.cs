using DDTool.Application.DataFile;
using DDTool.Application.MachineConditionData;
using DDTool.Application.Project;

namespace DDTool.Application.FeaturesAnalysis
{
    public class FeaturesAnalysisService : IFeaturesAnalysisService
    {
        private readonly IDataFileService dataFileService;

        private readonly IProjectService projectService;

        private readonly IMachineConditionDataService machineConditionDataService;

        public FeaturesAnalysisService(IDataFileService dataFileService, IProjectService projectService, IMachineConditionDataService machineConditionDataService)
        {
            this.dataFileService = dataFileService;
            this.projectService = projectService;
            this.machineConditionDataService = machineConditionDataService;
        }
    }
}
