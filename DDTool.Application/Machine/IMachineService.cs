namespace DDTool.Application.Machine
{
    public interface IMachineService
    {
    }
}
