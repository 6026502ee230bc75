using DDTool.Application.Common.Interface;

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
    }
}
