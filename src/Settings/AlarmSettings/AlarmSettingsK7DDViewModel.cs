using System.Collections.ObjectModel;
using DDTool.Application.AlarmSettings;
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Communication;

namespace DDTool.UI.Settings.AlarmSettings
{
    /// <summary>
    /// View model for the K7DD alarm settings: the alarm levels of the machine's features analysis
    /// results, one group per abnormal condition. The marked items (IsMargeTarget) become the
    /// device's alarms on Write, at most one per feature.
    /// </summary>
    internal class AlarmSettingsK7DDViewModel : AlarmSettingsBaseViewModel
    {
        private readonly IK7ddCommunicationService communicationService;

        private readonly IAlarmSettingsService alarmSettingsService;

        private readonly AlarmSettingsInfo alarmSettingsInfo;

        private readonly K7dd device;

        private readonly CommunicationViewModel communicationViewModel;

        /// <summary>
        /// Every item with the analysis result it shows, in the order of the groups.
        /// </summary>
        private readonly List<(AlarmInfoItem Item, FeaturesAnalysisResult Result)> items = new();

        private DelegateCommand? margeTargetChangedCommand;

        public override IMonitoringDevice MonitoringDevice => device;

        private IModbusRtuSlave ModbusRtuSlave => device;

        public override bool CanForward => settingsMatchToDevice || MonitoringDevice.IsAlarmSettingsCompleted;

        internal bool CanWrite => true;

        /// <summary>
        /// One group per abnormal condition of the machine that has selected features analysis
        /// results.
        /// </summary>
        public ObservableCollection<AlarmInfoGroupe> AlarmInfoGroupes { get; } = new();

        /// <summary>
        /// The alarms the device holds as last written or read.
        /// </summary>
        public IEnumerable<AlarmInfoItem> DeviceAlarmInfoItems => device.AlarmInfos.Select(i => new AlarmInfoItem(i, 0));

        public DelegateCommand MargeTargetChangedCommand => margeTargetChangedCommand ??= new DelegateCommand(OnMargeTargetChanged, () => true);

        internal AlarmSettingsK7DDViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId) : base(serviceContainer, machineAndDeviceId)
        {
            communicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            alarmSettingsService = serviceContainer.GetItem<IAlarmSettingsService>();

            MachineAndMonitoringDevice? machineAndDevice = projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineAndDeviceId);
            Application.Machine.Machine? machine = machineAndDevice?.Machine;
            // A missing entry, a missing machine or a device of another model stop construction here.
            if (machineAndDevice == null || machine == null || machineAndDevice.MonitoringDevice is not K7dd device)
                throw new ArgumentNullException();

            alarmSettingsInfo = machineAndDevice.AlarmSettingsInfo;
            this.device = device;

            foreach (var condition in machine.AbnormalConditions.Items)
            {
                var results = condition.FeaturesAnalysisResults.Items.Where(r => r.IsSelected).ToList();
                if (results.Count == 0) { continue; }
                var groupe = new AlarmInfoGroupe($"{condition.PartsName} / {condition.AbnormalName}");
                foreach (var result in results)
                {
                    // The first item of each feature is marked, so that every analysed feature gets
                    // an alarm until the user chooses otherwise.
                    var item = new AlarmInfoItem(result) { IsMargeTarget = !items.Any(i => i.Result.Features.Symbol == result.Features.Symbol) };
                    items.Add((item, result));
                    groupe.AlarmInfoItems.Add(item);
                }
                AlarmInfoGroupes.Add(groupe);
            }
            UpdateCanBeMargeTarget();

            communicationViewModel = new CommunicationViewModel(serviceContainer, device);
        }

        /// <summary>
        /// A feature gets at most one alarm: an unmarked item cannot be marked while an item of the
        /// same feature is.
        /// </summary>
        private void UpdateCanBeMargeTarget()
        {
            foreach (var (item, result) in items)
            {
                item.CanBeMargeTarget = item.IsMargeTarget || !items.Any(i => i.Item.IsMargeTarget && i.Result.Features.Symbol == result.Features.Symbol);
            }
        }

        private void OnMargeTargetChanged()
        {
            MonitoringDevice.IsAlarmSettingsCompleted = false;
            settingsMatchToDevice = false;
            UpdateCanBeMargeTarget();
            RaisePropertyChanged(nameof(CanForward));
        }

        public override void SetDefaultValues()
        {
            if (device.SetDefaultValuesToAlarmSettings())
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
            }
            alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.Default;
            RaisePropertyChanged();
        }

        public override async void OnReadClicked()
        {
            CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await communicationService.ReadAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId));

            if (result.IsAnyErrorOccured)
            {
                settingsMatchToDevice = false;
                MonitoringDevice.IsAlarmSettingsCompleted = false;
                RaisePropertyChanged(nameof(CanForward));
                return;
            }

            settingsMatchToDevice = true;
            // As on the K7GE page, values read from the device count as the default settings type.
            alarmSettingsInfo.AlarmSettingsType = AlarmSettingsTypes.Default;
            RaisePropertyChanged();
        }

        /// <summary>
        /// The marked items become the device's alarms first, then they are written.
        /// </summary>
        public override async void OnWriteClicked()
        {
            alarmSettingsService.SetAlarmInfos(machineAndDeviceId, items.Where(i => i.Item.IsMargeTarget).Select(i => i.Result));
            RaisePropertyChanged(nameof(DeviceAlarmInfoItems));

            CommunicationResults result = await communicationViewModel.ShowCommunicatingWith(
                async cancelId => await communicationService.WriteAlarmSettings(MonitoringDevice.IpAddress, (byte)ModbusRtuSlave.SlaveAddress.Value, device, cancelId));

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
