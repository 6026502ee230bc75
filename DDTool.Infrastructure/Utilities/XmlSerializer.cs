/*
 * Saves an object of type T as XML with the .NET XmlSerializer and loads it back; Serialize
 * creates missing folders and overwrites an existing file.
 */
using DDTool.Application.Common.Interface;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// Writes an object to an XML file and reads it back.
    /// </summary>
    public class XmlSerializer : IXmlSerializer
    {
        public void Serialize<T>(string filePath, T item)
        {
            var directory = Path.GetDirectoryName(filePath);
            // A bare file name has no directory part, so no folder is created for it.
            if (!string.IsNullOrEmpty(directory)) { Directory.CreateDirectory(directory); }
            using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            new System.Xml.Serialization.XmlSerializer(typeof(T)).Serialize(stream, item);
        }

        public T Deserialize<T>(string filePath)
        {
            // FileMode.Open throws when the file does not exist.
            using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(stream)!;
        }
    }
}
