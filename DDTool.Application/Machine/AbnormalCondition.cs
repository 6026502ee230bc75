using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.Machine
{
    /// <summary>
    /// An abnormal condition of a machine: the parts (condition group) and the abnormal state.
    /// Its Id is unique in the project.
    /// </summary>
    public partial class AbnormalCondition
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string PartsName { get; set; } = string.Empty;

        public string AbnormalName { get; set; } = string.Empty;

        public Models ModelsType { get; set; }
    }
}
