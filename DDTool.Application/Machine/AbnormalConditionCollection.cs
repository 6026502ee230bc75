namespace DDTool.Application.Machine
{
    /// <summary>
    /// The abnormal conditions of one machine, in the order they were added.
    /// </summary>
    public class AbnormalConditionCollection
    {
        public List<AbnormalCondition> Items { get; set; } = [];

        public AbnormalCondition? GetItem(Guid abnormalConditionId)
        {
            return Items.FirstOrDefault(c => c.Id == abnormalConditionId);
        }
    }
}
