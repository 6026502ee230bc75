using System.Diagnostics;

namespace DDTool.Domain.Communication
{
    /// <summary>
    /// A read made of many requests (the K7DD device log): what to read, how far it is, and the
    /// values read so far. The service counts in samples: TotalCount is set by the first read,
    /// each further read adds the samples it got to DoneCount.
    /// </summary>
    public class SequentialReadModel
    {
        private readonly Stopwatch stopwatch = new();

        /// <param name="featuresChannelIndexes">Feature index → the device log channel that holds it.</param>
        public SequentialReadModel(IReadOnlyDictionary<int, int> featuresChannelIndexes)
        {
            FeaturesChannelIndexes = featuresChannelIndexes;
        }

        public IReadOnlyDictionary<int, int> FeaturesChannelIndexes { get; }

        /// <summary>
        /// The values read, one list per feature index, in the order of the feature indexes.
        /// </summary>
        public SortedDictionary<int, List<short>> Data { get; } = new();

        public int TotalCount { get; private set; }

        public int DoneCount { get; private set; }

        /// <summary>
        /// Estimated time left: the time taken so far per done sample × the samples still to read.
        /// Zero before the first samples and at the end.
        /// </summary>
        public TimeSpan RemainingTime { get; private set; }

        /// <summary>
        /// Starts the count over with the number of samples to read.
        /// </summary>
        public void Start(int totalCount)
        {
            TotalCount = totalCount;
            DoneCount = 0;
            RemainingTime = TimeSpan.Zero;
            stopwatch.Restart();
        }

        /// <summary>
        /// Counts samples as read and updates the remaining time.
        /// </summary>
        public void Advance(int count)
        {
            DoneCount += count;
            RemainingTime = DoneCount == 0 ? TimeSpan.Zero : stopwatch.Elapsed / DoneCount * (TotalCount - DoneCount);
        }
    }
}
