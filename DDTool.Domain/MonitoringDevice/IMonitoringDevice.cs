using System.Net;

namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// A monitoring device of one of the five families, with the completion state of its settings.
    /// </summary>
    public partial interface IMonitoringDevice
    {
        Guid Id { get; }

        IPAddress IpAddress { get; set; }

        /// <summary>
        /// The family and model shown to the user, for example "K7DD-PQ".
        /// </summary>
        string ModelName { get; }

        bool IsCommunicationSettingsCompleted { get; set; }

        bool IsInitialSettingsCompleted { get; set; }

        bool IsTriggerSettingsCompleted { get; set; }

        bool IsAlarmSettingsCompleted { get; set; }

        /// <summary>
        /// Whether every basic settings page of the device's family is completed.
        /// </summary>
        bool IsBasicSettingsCompleted { get; }
    }
}
