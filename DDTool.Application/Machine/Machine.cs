namespace DDTool.Application.Machine
{
    /// <summary>
    /// A machine under diagnosis, with its abnormal conditions. Its Id is also the Id of the
    /// machine-and-device pair that holds it.
    /// </summary>
    public partial class Machine
    {
        public static string DefaultName => "Machine";

        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; } = string.Empty;

        public AbnormalConditionCollection AbnormalConditions { get; set; } = new();

        /// <summary>
        /// Whether a condition of this machine has both names (ordinal comparison).
        /// </summary>
        public bool ExistsSameNameAbnormalCondition(string partsName, string abnormalName)
        {
            return AbnormalConditions.Items.Any(c => c.PartsName == partsName && c.AbnormalName == abnormalName);
        }
    }
}
