/*
 * Writes CSV files: each row's fields go through Quote, are joined by commas and written as one
 * line, after the target folder is created.
 */
using System.Text;
using DDTool.Application.Common.Interface;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// Writes rows of fields as comma-separated lines; fields holding a comma or a quote are quoted.
    /// </summary>
    public class CsvWriter : ICsvWriter
    {
        public void Write(string filePath, IEnumerable<IEnumerable<string>> rows, bool append = false)
        {
            var directory = Path.GetDirectoryName(filePath);
            // A bare file name has no folder part, so no folder is created.
            if (!string.IsNullOrEmpty(directory)) { Directory.CreateDirectory(directory); }
            // Writes no byte order mark; append adds lines to an existing file instead of
            // replacing it.
            using var writer = new StreamWriter(filePath, append, new UTF8Encoding(false));
            foreach (var row in rows)
            {
                writer.WriteLine(string.Join(",", row.Select(Quote)));
            }
        }

        private static string Quote(string field)
        {
            // Line breaks are quoted too, and inner quotes are doubled, so a"b,c becomes "a""b,c".
            return field.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? field : "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }
}
