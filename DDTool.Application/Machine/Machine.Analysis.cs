using DDTool.Application.MachineConditionData;

namespace DDTool.Application.Machine
{
    public partial class Machine
    {
        /// <summary>
        /// The capture of the machine in its normal state, shared by all its abnormal conditions.
        /// </summary>
        public MachineConditionDataSet? NormalMachineConditionData { get; set; }

        public bool IsNormalDataRegistered => NormalMachineConditionData != null;
    }
}
