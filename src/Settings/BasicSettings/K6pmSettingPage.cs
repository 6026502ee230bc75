using System;
using System.Collections.Generic;
using System.Linq;
using DDTool.Domain.Common;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.UI.Settings.AlarmSettings;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Setting pages of the K6PM: communication, initial settings and the sensor setting, whose
    /// completion is the device's trigger settings flag; then the sensor list of the alarm
    /// settings and the alarm detail of one sensor.
    /// </summary>
    class K6pmSettingPage : ISettingPageByModel
    {
        public IMonitoringDevice MonitoringDevice { get; set; }

        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// Set by InitializePageViewModel; the settings shell subscribes to its events.
        /// </summary>
        internal SettingSensorViewModel settingSensorViewModel;

        /// <summary>
        /// Set by InitializePageViewModel; the settings shell subscribes to its events.
        /// </summary>
        internal SensorAlarmSettingsViewModel sensorAlarmSettingsViewModel;

        public bool CanWrite => sensorAlarmSettingsViewModel.CanWrite;

        public K6pmSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // The alarm pages follow the basic pages in the dictionary.
            return isBasicSettings ? DicSettingPages.First() : DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }

        /// <summary>
        /// The alarm detail plate is collapsed: it names the detail page for the title while the
        /// step indicator shows one alarm step.
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object? shownPage)
        {
            if (isBasicSettings)
            {
                return new List<NamePlate>
                {
                    new(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted,
                        shownPage is BasicSettingsPagesK6pm.Communication),
                    new(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted,
                        shownPage is BasicSettingsPagesK6pm.Initial),
                    new(EnumDisplayTypeConverter.GetEnumDisplayAttributeValue(BasicSettingsPagesK6pm.SensorSetting), MonitoringDevice.IsTriggerSettingsCompleted,
                        shownPage is BasicSettingsPagesK6pm.SensorSetting),
                };
            }
            return new List<NamePlate>
            {
                new(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPagesK6pm),
                new(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPagesK6pm.DetailAlarmSettings, isCollapsed: true),
            };
        }

        public object? GetPageFromIndex(bool isBasicSettings, int index)
        {
            return isBasicSettings
                ? (BasicSettingsPagesK6pm)Enum.ToObject(typeof(BasicSettingsPagesK6pm), index)
                : (AlarmSettingsPagesK6pm)Enum.ToObject(typeof(AlarmSettingsPagesK6pm), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            return Enum.GetNames(isBasicSettings ? typeof(BasicSettingsPagesK6pm) : typeof(AlarmSettingsPagesK6pm)).Length;
        }

        /// <summary>
        /// A page that is not in the set gives the sensor list of the alarm settings.
        /// </summary>
        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object? shownPage)
        {
            return shownPage is Enum page && DicSettingPages.TryGetValue(page, out var viewModel) ? viewModel : sensorAlarmSettingsViewModel;
        }

        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            // Basic pages first, then the alarm pages: GetFirstPage depends on this order.
            var dicSettingPages = new Dictionary<Enum, ISettingsPageViewModel>
            {
                { BasicSettingsPagesK6pm.Communication, new CommunicationSettingsK6ViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPagesK6pm.Initial, new InitialSettingsK6PMViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPagesK6pm.SensorSetting, settingSensorViewModel = new SettingSensorViewModel(serviceContainer, machineAndDeviceId) },
                { AlarmSettingsPagesK6pm.AlarmSettings, sensorAlarmSettingsViewModel = new SensorAlarmSettingsViewModel(serviceContainer, machineAndDeviceId) },
                { AlarmSettingsPagesK6pm.DetailAlarmSettings, new DetailSensorAlarmSettingsViewModel(serviceContainer, machineAndDeviceId) },
            };
            DicSettingPages = dicSettingPages;
            return dicSettingPages;
        }

        /// <summary>
        /// Only sets completion flags; the sensor setting page completes the trigger settings flag,
        /// and only the sensor list, whose Next needs every mounted sensor done, the alarm settings.
        /// </summary>
        public void UpdateSettingState(bool isBasicSettings, object? shownPage)
        {
            switch (shownPage)
            {
                case BasicSettingsPagesK6pm.Communication when isBasicSettings:
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                    break;
                case BasicSettingsPagesK6pm.Initial when isBasicSettings:
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                    break;
                case BasicSettingsPagesK6pm.SensorSetting when isBasicSettings:
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                    break;
                case AlarmSettingsPagesK6pm.AlarmSettings when !isBasicSettings:
                    MonitoringDevice.IsAlarmSettingsCompleted = true;
                    break;
            }
        }
    }
}
