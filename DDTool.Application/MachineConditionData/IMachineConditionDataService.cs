namespace DDTool.Application.MachineConditionData
{
    public interface IMachineConditionDataService
    {
    }
}
