/*
 * Handles device settings that need the user's confirmation before a change, for three groups:
 * communication, initial and trigger settings. The Need… methods report the device's matching
 * completion flag. The Modify… methods set the value by reflection on the device's runtime type
 * and then clear that flag, so a completed group must be completed again after any edit. The
 * generic overloads only forward to the plain ones. The service also provides the device model
 * list and K6pm sensor photo folders, taking the project folder and the CanOperate state from the
 * project service.
 */
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;

namespace DDTool.Application.MonitoringDevices
{
    public partial class MonitoringDeviceService : IMonitoringDeviceService
    {
        /// <summary>
        /// Source of the project folder used for sensor paths and of CanOperate.
        /// </summary>
        private readonly IProjectService projectService;

        public MonitoringDeviceService(IProjectService projectService)
        {
            this.projectService = projectService;
        }

        /// <summary>
        /// The device models a new machine can be paired with, and their names; the first is K6CM.
        /// </summary>
        public static Dictionary<Enum, string> MonitoringDevicesDictionary { get; } = new()
        {
            { K6cmModels.K6cm01, "K6CM-CI2" },
            { K6pmModels.Model01, "K6PM-TH" },
            { K7ddModels.Model01, "K7DD-PQ" },
            { K7geModels.Model01, "K7GE-MG" },
            { K7tmModels.Model01, "K7TM-A2" },
        };

        /// <summary>
        /// Mirrors the project service, so pages can block edits while a project is opened or
        /// saved.
        /// </summary>
        public bool CanOperate => projectService.CanOperate;

        /// <summary>
        /// The answer depends only on the flag; the property name and value are not consulted.
        /// </summary>
        public bool NeedCommunicationSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            return monitoringDevice.IsCommunicationSettingsCompleted;
        }

        public bool NeedCommunicationSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
            => NeedCommunicationSettingsChangeConfirmation(monitoringDevice, propertyName, value);

        public void ModifyCommunicationSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            // The value is set before the flag is cleared, so if SetValue throws (for example a
            // string for an int property), the exception propagates and the group stays completed.
            SetProperty(monitoringDevice, propertyName, value);
            monitoringDevice.IsCommunicationSettingsCompleted = false;
        }

        public void ModifyCommunicationSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
            => ModifyCommunicationSettings(monitoringDevice, propertyName, value);

        public bool NeedInitialSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            return monitoringDevice.IsInitialSettingsCompleted;
        }

        public bool NeedInitialSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
            => NeedInitialSettingsChangeConfirmation(monitoringDevice, propertyName, value);

        public void ModifyInitialSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value, Guid machineAndDeviceId)
        {
            SetProperty(monitoringDevice, propertyName, value);
            // Same order as the communication case.
            monitoringDevice.IsInitialSettingsCompleted = false;
        }

        public void ModifyInitialSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, Guid machineAndDeviceId)
            => ModifyInitialSettings(monitoringDevice, propertyName, value, machineAndDeviceId);

        public bool NeedTriggerSettingsChangeConfirmation(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            return monitoringDevice.IsTriggerSettingsCompleted;
        }

        public bool NeedTriggerSettingsChangeConfirmation<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
            => NeedTriggerSettingsChangeConfirmation(monitoringDevice, propertyName, value);

        /// <summary>
        /// Uses the device's trigger flag; the target object plays no part in the answer.
        /// </summary>
        public bool NeedTriggerSettingsChangeConfirmationObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, T target)
            => NeedTriggerSettingsChangeConfirmation(monitoringDevice, propertyName, value);

        public void ModifyTriggerSettings(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            SetProperty(monitoringDevice, propertyName, value);
            // Same order as the communication case.
            monitoringDevice.IsTriggerSettingsCompleted = false;
        }

        public void ModifyTriggerSettings<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value)
            => ModifyTriggerSettings(monitoringDevice, propertyName, value);

        public void ModifyTriggerSettingsObject<T>(IMonitoringDevice monitoringDevice, string propertyName, object? value, object obj, string setMethodName, Type valueType)
        {
            // The method is found by exact name and a single parameter of valueType on obj's
            // runtime type. For example, "SetValue" with typeof(double) picks SetValue(double),
            // not an int overload. The flag is cleared only after the call returns.
            obj.GetType().GetMethod(setMethodName, [valueType])!.Invoke(obj, [value]);
            monitoringDevice.IsTriggerSettingsCompleted = false;
        }

        /// <summary>
        /// Sets a property of the device by name. A QuantityParameter property is not replaced: it
        /// gets SetValue with the int or double value. An unknown or empty name sets nothing.
        /// </summary>
        private static void SetProperty(IMonitoringDevice monitoringDevice, string propertyName, object? value)
        {
            // Only public properties of the runtime type are found, so a name that exists only on
            // a base interface view still resolves if the class exposes it publicly. An empty or
            // unknown name gives null.
            var property = monitoringDevice.GetType().GetProperty(propertyName);
            if (property == null) { return; }
            if (property.PropertyType != typeof(QuantityParameter))
            {
                // Any other property is replaced outright with value, null included.
                property.SetValue(monitoringDevice, value);
                return;
            }
            // The existing QuantityParameter object is changed in place rather than replaced, so
            // anything already holding it sees the new value.
            var quantity = (QuantityParameter)property.GetValue(monitoringDevice)!;
            // Only a boxed int or double is applied. A float, a decimal or a string such as "5"
            // matches neither case and leaves the quantity unchanged without an error.
            switch (value)
            {
                case int number: quantity.SetValue(number); break;
                case double number: quantity.SetValue(number); break;
            }
        }
    }
}
