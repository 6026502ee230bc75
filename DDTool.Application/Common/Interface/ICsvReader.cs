namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// Reads a CSV file into rows of fields (implemented in the infrastructure).
    /// </summary>
    public interface ICsvReader
    {
        List<string[]> Read(string filePath);
    }
}
