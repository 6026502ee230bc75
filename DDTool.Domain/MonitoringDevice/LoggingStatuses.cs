namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// The status values of a logging run (0 or 1), by status name, each with the index of its
    /// time stamp in the device's TimeStamps.
    /// </summary>
    public abstract class LoggingStatusesBase
    {
        private readonly Dictionary<string, (List<int> TimeStampIndexes, List<int> Values)> items = new();

        internal void Clear() => items.Clear();

        internal void Add(string statusName, int timeStampIndex, int value)
        {
            if (!items.TryGetValue(statusName, out var item))
            {
                items[statusName] = item = (new List<int>(), new List<int>());
            }
            item.TimeStampIndexes.Add(timeStampIndex);
            item.Values.Add(value);
        }

        /// <summary>
        /// Empty lists for an unknown or null name.
        /// </summary>
        protected (List<int> TimeStampIndexes, List<int> Values) Get(string? statusName)
        {
            return statusName != null && items.TryGetValue(statusName, out var item) ? item : (new List<int>(), new List<int>());
        }
    }

    /// <summary>
    /// Statuses read one value per time stamp (K7DD, K6CM).
    /// </summary>
    public class LoggingStatuses : LoggingStatusesBase
    {
        /// <summary>
        /// One value per time stamp; empty for an unknown or null name.
        /// </summary>
        public IEnumerable<int> GetValues(string? statusName) => Get(statusName).Values;
    }

    /// <summary>
    /// Statuses given with the indexes of their time stamps (K7GE, K6PM).
    /// </summary>
    public class IndexedLoggingStatuses : LoggingStatusesBase
    {
        public (IEnumerable<int> timeStampIndexes, IEnumerable<int> values) GetValues(string? statusName)
        {
            var (timeStampIndexes, values) = Get(statusName);
            return (timeStampIndexes, values);
        }
    }
}
