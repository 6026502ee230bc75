namespace DDTool.Application.DigitalMaintenanceLog
{
    public interface IDigitalMaintenanceLogService
    {
        /// <summary>
        /// The machines that can have a digital maintenance log, in project order: those with their
        /// normal data and the abnormal data of at least one of their conditions registered.
        /// </summary>
        List<Machine.Machine> GetTargets();
    }
}
