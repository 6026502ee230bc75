using System.Diagnostics;
using System.Globalization;
using DDTool.Application.Common.Interface;
using DDTool.Application.MachineConditionData;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.DataFile
{
    public class DataFileService : IDataFileService
    {
        /// <summary>
        /// The extension of the data files, without the dot.
        /// </summary>
        public const string dataFileExtension = "csv";

        private readonly ICsvReader csvReader;

        private readonly ICsvWriter csvWriter;

        public DataFileService(ICsvReader csvReader, ICsvWriter csvWriter)
        {
            this.csvReader = csvReader;
            this.csvWriter = csvWriter;
        }

        #region Features analysis: data files and their location

        private const string CapturedAtHeader = "CapturedAt";

        private static readonly string[] MaxMinValuesHeader = ["Features", "Min", "Max"];

        public void OpenFileOnWindowsExplorer(string path, bool selectFile)
        {
            var arguments = selectFile ? $"/select,\"{path}\"" : $"\"{path}\"";
            Process.Start(new ProcessStartInfo("explorer.exe", arguments) { UseShellExecute = true });
        }

        /// <summary>
        /// The file holds a line "CapturedAt,time" (round-trip format), a line of the symbol bodies of
        /// the features, then one line per sample with the value of each feature (invariant culture).
        /// </summary>
        public void WriteMachineConditionDataFile(string filePath, MachineConditionDataSet dataSet)
        {
            var sampleCount = dataSet.Items.Count == 0 ? 0 : dataSet.Items.Max(i => i.Values.Count);
            var rows = new List<IEnumerable<string>>
            {
                new[] { CapturedAtHeader, dataSet.CapturedAt.ToString("o", CultureInfo.InvariantCulture) },
                dataSet.Items.Select(i => i.Features.Symbol.Body),
            };
            for (var s = 0; s < sampleCount; s++)
            {
                rows.Add(dataSet.Items.Select(i => s < i.Values.Count ? ToText(i.Values[s]) : string.Empty).ToArray());
            }
            csvWriter.Write(filePath, rows);
        }

        public MachineConditionDataSet ReadMachineConditionDataFile(string filePath)
        {
            var rows = csvReader.Read(filePath);
            if (rows.Count < 2 || rows[0][0] != CapturedAtHeader) { throw new InvalidDataException("Not a machine-condition data file: " + filePath); }
            var items = rows[1].Select(body => new FeaturesData(GetFeatures(body), [])).ToList();
            foreach (var row in rows.Skip(2))
            {
                for (var i = 0; i < items.Count; i++)
                {
                    if (i < row.Length && row[i] != string.Empty) { items[i].Values.Add(ToValue(row[i])); }
                }
            }
            return new MachineConditionDataSet
            {
                CapturedAt = DateTime.Parse(rows[0][1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                Items = items,
            };
        }

        /// <summary>
        /// The file holds a line "Features,Min,Max", then one line per feature: its symbol body, its
        /// minimum and its maximum.
        /// </summary>
        public void WriteMaxMinValuesFile(string filePath, List<FeaturesData> items)
        {
            var rows = new List<IEnumerable<string>> { MaxMinValuesHeader };
            rows.AddRange(items.Select(i => new[] { i.Features.Symbol.Body, ToText(i.Values[0]), ToText(i.Values[1]) }));
            csvWriter.Write(filePath, rows);
        }

        public List<FeaturesData> ReadMaxMinValuesFile(string filePath)
        {
            var rows = csvReader.Read(filePath);
            if (rows.Count == 0 || !rows[0].SequenceEqual(MaxMinValuesHeader)) { throw new InvalidDataException("Not a file of minimum and maximum values: " + filePath); }
            return rows.Skip(1).Select(r => new FeaturesData(GetFeatures(r[0]), [ToValue(r[1]), ToValue(r[2])])).ToList();
        }

        private static K7ddFeatures GetFeatures(string body)
        {
            return K7ddFeaturesSource.GetFeatures(body) ?? throw new InvalidDataException("Unknown feature: " + body);
        }

        private static string ToText(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static double ToValue(string text) => double.Parse(text, CultureInfo.InvariantCulture);

        #endregion

        #region K7TM log data file

        private static readonly string[] K7tmLogHeader = ["Channel", "RecordedAt", "Resistance[Ω]", "HeaterDeterioration[%]"];

        /// <summary>
        /// The file K7TM_Log_yyyyMMddHHmmss.csv holds a line "Channel,RecordedAt,Resistance[Ω],
        /// HeaterDeterioration[%]", then one line per record, the records of CH1 first: CH1 or CH2,
        /// the time (yyyy-MM-dd HH:mm:ss) and the two values (invariant culture).
        /// </summary>
        public string? ExportK7tmLogDataFile(string folderPath, K7tmChannelParameter[] channelParameters)
        {
            var filePath = Path.Combine(folderPath, $"K7TM_Log_{DateTime.Now:yyyyMMddHHmmss}.{dataFileExtension}");
            var rows = new List<IEnumerable<string>> { K7tmLogHeader };
            for (var channel = 0; channel < channelParameters.Length; channel++)
            {
                rows.AddRange(channelParameters[channel].LogRecords.Select(r => new[]
                {
                    $"CH{channel + 1}",
                    r.RecordedAt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    ToText(r.Resistance),
                    ToText(r.HeaterDeterioration),
                }));
            }
            try
            {
                csvWriter.Write(filePath, rows);
                return filePath;
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException)
            {
                return null;
            }
        }

        #endregion

        #region Logging: data files

        private const string LoggingTimeStampHeader = "DateTime";

        /// <summary>
        /// The file starts with a line of "DateTime" and the column names; each poll adds a line
        /// of its time stamp (yyyy-MM-dd HH:mm:ss.fff), its feature values and its status values
        /// (invariant culture).
        /// </summary>
        public void WriteLoggingDataFileHeader(string filePath, IEnumerable<string> columnNames)
        {
            csvWriter.Write(filePath, [[LoggingTimeStampHeader, .. columnNames]]);
        }

        public void AppendLoggingDataFileRow(string filePath, DateTime timeStamp, LoggingValues values)
        {
            var timeStampText = timeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            csvWriter.Write(filePath, [[timeStampText, .. values.FeatureValues.Select(ToText), .. values.StatusValues.Select(v => v.ToString(CultureInfo.InvariantCulture))]], append: true);
        }

        #endregion
    }
}
