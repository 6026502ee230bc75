/*
 * Reads a UTF-8 text file line by line and splits each non-empty line at commas that stand outside
 * double quotes; Read returns one string array per line, in file order.
 */
using System.Text;
using DDTool.Application.Common.Interface;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// Reads a comma-separated file into rows of fields; a field may be quoted with double quotes.
    /// </summary>
    public class CsvReader : ICsvReader
    {
        public List<string[]> Read(string filePath)
        {
            var rows = new List<string[]>();
            foreach (var line in File.ReadLines(filePath, Encoding.UTF8))
            {
                // Only zero-length lines are skipped; a line holding just spaces becomes a row
                // with one field.
                if (line.Length == 0) { continue; }
                rows.Add(SplitLine(line));
            }
            return rows;
        }

        private static string[] SplitLine(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    // Inside quotes, two quotes in a row stand for one literal quote and the index
                    // skips the second: "a""b" gives a"b.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { field.Append('"'); i++; }
                    else if (c == '"') { quoted = false; }
                    else { field.Append(c); }
                }
                else if (c == '"') { quoted = true; }
                else if (c == ',') { fields.Add(field.ToString()); field.Clear(); }
                else { field.Append(c); }
            }
            // The last field is added after the loop, so a trailing comma yields an empty last
            // field: a,b, gives three fields.
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }
}
