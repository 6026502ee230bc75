using System.Globalization;

namespace DDTool.Infrastructure.Utilities
{
    /// <summary>
    /// Appends exceptions to a log file. It never throws, because it runs inside the
    /// first-chance exception handler, where a new exception would re-enter the handler.
    /// </summary>
    public static class ExceptionLogger
    {
        public const string LogFileName = "ExceptionLog.txt";

        [ThreadStatic]
        private static bool isWriting;

        public static void OutputLog(string folderPath, Exception exception)
        {
            if (isWriting) { return; }
            isWriting = true;
            try
            {
                Directory.CreateDirectory(folderPath);
                var entry = $"[{DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}] {exception.GetType().FullName}: {exception.Message}{Environment.NewLine}{exception.StackTrace}{Environment.NewLine}";
                File.AppendAllText(Path.Combine(folderPath, LogFileName), entry);
            }
            catch (Exception)
            {
            }
            finally
            {
                isWriting = false;
            }
        }
    }
}
