using DDTool.Domain.MonitoringDevice;

namespace DDTool.Application.MonitoringDevices
{
    /// <summary>
    /// Changes device settings that need the user's confirmation. The pages ask Need…Confirmation
    /// first; when it is true, they show a confirmation and apply the change with Modify… on OK.
    /// The generic forms name the device type for the caller's sake; the property is always looked
    /// up on the device's own type.
    /// </summary>
    public partial interface IMonitoringDeviceService
    {
        /// <summary>
        /// False while the project is being opened or saved.
        /// </summary>
        bool CanOperate { get; }

        /// <summary>
        /// True when the device's communication settings are completed, since the change undoes that.
        /// </summary>
        bool NeedCommunicationSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        bool NeedCommunicationSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        /// <summary>
        /// Sets the property by name (nothing for an unknown or empty name) and clears
        /// IsCommunicationSettingsCompleted.
        /// </summary>
        void ModifyCommunicationSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        void ModifyCommunicationSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        /// <summary>
        /// True when the device's initial settings are completed, since the change undoes that.
        /// </summary>
        bool NeedInitialSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        bool NeedInitialSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        /// <summary>
        /// Sets the property by name (nothing for an unknown or empty name) and clears
        /// IsInitialSettingsCompleted. machineAndDeviceId names the pair of the device.
        /// </summary>
        void ModifyInitialSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value, Guid machineAndDeviceId);

        void ModifyInitialSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, Guid machineAndDeviceId);

        /// <summary>
        /// True when the device's trigger settings are completed, since the change undoes that.
        /// </summary>
        bool NeedTriggerSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        bool NeedTriggerSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        /// <summary>
        /// The same for a property of an object the device holds (target).
        /// </summary>
        bool NeedTriggerSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, T target);

        /// <summary>
        /// Sets the property by name (nothing for an unknown or empty name) and clears
        /// IsTriggerSettingsCompleted.
        /// </summary>
        void ModifyTriggerSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        void ModifyTriggerSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value);

        /// <summary>
        /// Calls the method setMethodName(valueType) of obj, an object the device holds, with value,
        /// and clears IsTriggerSettingsCompleted.
        /// </summary>
        void ModifyTriggerSettingsObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, object obj, string setMethodName, Type valueType);
    }
}
