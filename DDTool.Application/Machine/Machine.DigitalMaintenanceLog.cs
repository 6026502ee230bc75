using DDTool.Application.MachineConditionData;

namespace DDTool.Application.Machine
{
    public partial class Machine
    {
        /// <summary>
        /// The captures of the digital maintenance log, in ascending CapturedAt (see
        /// DigitalMaintenanceLogService).
        /// </summary>
        public List<MachineConditionDataSet> DigitalMaintenanceLogCaptures { get; set; } = [];

        /// <summary>
        /// One memo per capture, in the same order, "" when none; the log screen edits this list in place.
        /// </summary>
        public List<string> DigitalMaintenanceLogMemos { get; set; } = [];
    }
}
