namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// Writes rows of fields to a CSV file, or appends them (implemented in the infrastructure).
    /// </summary>
    public interface ICsvWriter
    {
        void Write(string filePath, IEnumerable<IEnumerable<string>> rows, bool append = false);
    }
}
