namespace DDTool.Application.DigitalMaintenanceLog
{
    /// <summary>
    /// The digital maintenance log of a machine as the screen shows it: three parallel lists, one
    /// entry per capture, in ascending capture time.
    /// </summary>
    public class DigitalMaintenanceLog
    {
        public DigitalMaintenanceLog(List<DateTime> captureDateTimes, List<double> progresses, List<string> memos)
        {
            CaptureDateTimes = captureDateTimes;
            Progresses = progresses;
            Memos = memos;
        }

        public List<DateTime> CaptureDateTimes { get; }

        /// <summary>
        /// How far each capture has moved from the normal data (0) toward the abnormal data (1).
        /// </summary>
        public List<double> Progresses { get; }

        /// <summary>
        /// The machine's stored memo list, so edits made here are kept with the project.
        /// </summary>
        public List<string> Memos { get; }
    }
}
