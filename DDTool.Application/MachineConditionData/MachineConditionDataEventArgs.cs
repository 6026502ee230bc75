namespace DDTool.Application.MachineConditionData
{
    /// <summary>
    /// Which data changed: the normal data of the pair when AbnormalConditionId is null, else the
    /// abnormal data of that condition.
    /// </summary>
    public class MachineConditionDataEventArgs(Guid machineAndDeviceId, Guid? abnormalConditionId) : EventArgs
    {
        public Guid MachineAndDeviceId { get; } = machineAndDeviceId;

        public Guid? AbnormalConditionId { get; } = abnormalConditionId;
    }
}
