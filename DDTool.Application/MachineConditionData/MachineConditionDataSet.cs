namespace DDTool.Application.MachineConditionData
{
    /// <summary>
    /// A features capture of a machine: the values of each feature, sample by sample.
    /// </summary>
    public class MachineConditionDataSet
    {
        public DateTime CapturedAt { get; set; }

        public List<FeaturesData> Items { get; set; } = [];
    }
}
