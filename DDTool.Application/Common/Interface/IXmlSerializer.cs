namespace DDTool.Application.Common.Interface
{
    /// <summary>
    /// Writes an object to an XML file and reads it back (implemented in the infrastructure).
    /// </summary>
    public interface IXmlSerializer
    {
        void Serialize<T>(string filePath, T item);

        /// <summary>
        /// Throws when the file is missing or does not hold a T.
        /// </summary>
        T Deserialize<T>(string filePath);
    }
}
