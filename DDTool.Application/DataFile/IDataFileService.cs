namespace DDTool.Application.DataFile
{
    public interface IDataFileService
    {
    }
}
