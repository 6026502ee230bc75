/*
 * Backs the K6CM alarm settings page, editing the motor shaft diameter and the motor speed (drive
 * frequency or rotation speed) directly on the K6cm device object taken from the project. Edits
 * clear the match and completed flags, and a successful read or write sets the match flag again.
 * Reads and writes run through the K6CM communication service inside CommunicationViewModel's
 * communicating view, which hands each call its cancel id.
 */
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Communication;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// View model for the K6CM alarm settings: the motor shaft diameter and the motor speed, given
    /// as drive frequency or rotation speed. Like the K7GE page, the step can move forward once the
    /// values are known to match the device or the device is marked complete.
    /// </summary>
    internal class AlarmSettingsK6CMViewModel : AlarmSettingsBaseViewModel
    {
        private readonly IK6cmCommunicationService communicationService;

        private readonly K6cm device;

        private readonly CommunicationViewModel communicationViewModel;

        public override IMonitoringDevice MonitoringDevice => device;

        /// <summary>
        /// settingsMatchToDevice is set by a successful read or write and cleared by every edit,
        /// every failed communication and any default reset that SetDefaultValuesToAlarmSettings
        /// reports as a change.
        /// </summary>
        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

        internal bool CanWrite => true;

        /// <summary>
        /// The entries of the motor speed selector, in the order of RotationOrDriveTypes; the view
        /// compares the selected entry with these texts.
        /// </summary>
        public IReadOnlyList<string> RotationOrDriveItems { get; } =
            [DDTool.Application.Properties.Resources.VBThComboFrequency, DDTool.Application.Properties.Resources.VBThComboRoTation];

        public QuantityParameter MotorShaftDiameter => device.MotorShaftDiameter;

        public int MotorShaftDiameterValue
        {
            get => device.MotorShaftDiameter.Value;
            set
            {
                // With both flags cleared, CanForward turns false on any edit; it is raised last
                // so the view reads it after both changes.
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;
                SetValueChange(device.MotorShaftDiameter, value);
                RaisePropertyChanged(nameof(MotorShaftDiameterValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        public int RotationOrDriveIndex
        {
            get => (int)device.RotationOrDrive;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;
                // The selector index is cast to the enum without a check, so the order of
                // RotationOrDriveItems must match the enum's values.
                device.RotationOrDrive = (RotationOrDriveTypes)value;
                // Switching the type changes which parameter RotationAndDriveValue reads, so its
                // binding is refreshed.
                RaisePropertyChanged(nameof(RotationAndDriveValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// The drive frequency or the rotation speed, as RotationOrDrive says.
        /// </summary>
        public int RotationAndDriveValue
        {
            get => RotationAndDrive.Value;
            set
            {
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                settingsMatchToDevice = false;
                SetValueChange(RotationAndDrive, value);
                RaisePropertyChanged(nameof(RotationAndDriveValue));
                RaisePropertyChanged(nameof(CanForward));
            }
        }

        /// <summary>
        /// Frequency picks DriveFrequency; any other type picks RotationSpeed.
        /// </summary>
        private QuantityParameter RotationAndDrive => device.RotationOrDrive == RotationOrDriveTypes.Frequency ? device.DriveFrequency : device.RotationSpeed;

        internal AlarmSettingsK6CMViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            communicationService = serviceContainer.GetItem<IK6cmCommunicationService>();

            MachineAndMonitoringDevice? machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
            // A missing entry or a device of another model stops construction here.
            if (machineAndDevice?.MonitoringDevice is not K6cm device)
                throw new ArgumentNullException();

            this.device = device;
            // The read and write handlers run their service calls through this view model, which
            // is tied to this device.
            communicationViewModel = new CommunicationViewModel(serviceContainer, device);
        }

        public override void SetDefaultValues()
        {
            // The flags are cleared only when the reset reports a change; the parameterless
            // RaisePropertyChanged refreshes every binding either way.
            if (device.SetDefaultValuesToAlarmSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
            }
            RaisePropertyChanged();
        }

        public override async void OnReadClicked()
        {
            CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await communicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, device, cancelId));

            // On failure only CanForward is refreshed; on success the parameterless
            // RaisePropertyChanged refreshes every binding, so the page shows the device object's
            // current values.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }

        public override async void OnWriteClicked()
        {
            CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await communicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, device, cancelId));

            // Same flow as reading: after a successful write the page's values count as matching
            // the device.
            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            settingsMatchToDevice = true;
            RaisePropertyChanged();
        }
    }
}
