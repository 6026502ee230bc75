/*
 * Groups the K6CM setting pages for the page navigation: a basic set of communication, initial and
 * trigger pages, and an alarm set of one page. InitializePageViewModel must run first. It builds
 * the view models into DicSettingPages and keeps the alarm view model, which CanWrite and
 * GetSettingsPageViewModel use. A page index maps to an enum value, and that value looks up the
 * view model. UpdateSettingState sets the device's completion flag for the shown page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PageView;
using DDTool.UI.Common.Resources;
using DDTool.UI.Settings.AlarmSettings;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// Setting pages of the K6CM: communication, initial and trigger settings, then the alarm
    /// settings. AlarmSettingsPagesK6cm.DetailAlarmSettings has no page, so the alarm set has one.
    /// </summary>
    class K6cmSettingPage : ISettingPageByModel
    {
        public IMonitoringDevice MonitoringDevice { get; set; }

        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// Set by InitializePageViewModel.
        /// </summary>
        private AlarmSettingsK6CMViewModel alarmSettingsK6CMViewModel;

        /// <summary>
        /// Throws if read before InitializePageViewModel has set the alarm view model.
        /// </summary>
        public bool CanWrite => alarmSettingsK6CMViewModel.CanWrite;

        public K6cmSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        /// <summary>
        /// For the alarm set, the index is the count of basic page names. With three names that is
        /// index 3, the entry after Communication, Initial and Trigger.
        /// </summary>
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // The alarm page follows the basic pages in the dictionary.
            return isBasicSettings ? DicSettingPages.First() : DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }

        /// <summary>
        /// Each plate carries the page label, whether the device has that page completed, and
        /// whether it is the shown page.
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object? shownPage)
        {
            if (isBasicSettings)
            {
                return new List<NamePlate>
                {
                    new(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted,
                        shownPage is BasicSettingsPagesK6cm.Communication),
                    new(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted,
                        shownPage is BasicSettingsPagesK6cm.Initial),
                    new(ResourceManagers.GetApplicationString("TriggerSettings"), MonitoringDevice.IsTriggerSettingsCompleted,
                        shownPage is BasicSettingsPagesK6cm.Trigger),
                };
            }
            return new List<NamePlate>
            {
                new(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPagesK6cm.AlarmSettings),
            };
        }

        public object? GetPageFromIndex(bool isBasicSettings, int index)
        {
            // Enum.ToObject does not check the range, so an index past the last page yields an
            // undefined value, and GetSettingsPageViewModel answers that value with the alarm
            // page. Indexes map to pages only while the enum values run from zero without gaps.
            return isBasicSettings
                ? (BasicSettingsPagesK6cm)Enum.ToObject(typeof(BasicSettingsPagesK6cm), index)
                : (AlarmSettingsPagesK6cm)Enum.ToObject(typeof(AlarmSettingsPagesK6cm), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            // The alarm set always has one page.
            return isBasicSettings ? Enum.GetNames(typeof(BasicSettingsPagesK6cm)).Length : 1;
        }

        /// <summary>
        /// A page that is not in the set gives the alarm page.
        /// </summary>
        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object? shownPage)
        {
            // isBasicSettings is not used: the enum key alone selects the view model, and a null
            // page also gives the alarm page.
            return shownPage is Enum page && DicSettingPages.TryGetValue(page, out var viewModel) ? viewModel : alarmSettingsK6CMViewModel;
        }

        /// <summary>
        /// The alarm field is assigned inside the initializer, so the same instance sits in the
        /// dictionary and behind CanWrite.
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            // Basic pages first, then the alarm page: GetFirstPage depends on this order.
            var dicSettingPages = new Dictionary<Enum, ISettingsPageViewModel>
            {
                { BasicSettingsPagesK6cm.Communication, new CommunicationSettingsK6ViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPagesK6cm.Initial, new InitialSettingsK6CMViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPagesK6cm.Trigger, new TriggerSettingsK6CMViewModel(serviceContainer, machineAndDeviceId) },
                { AlarmSettingsPagesK6cm.AlarmSettings, alarmSettingsK6CMViewModel = new AlarmSettingsK6CMViewModel(serviceContainer, machineAndDeviceId) },
            };
            DicSettingPages = dicSettingPages;
            return dicSettingPages;
        }

        public void UpdateSettingState(bool isBasicSettings, object? shownPage)
        {
            switch (shownPage)
            {
                // The when guards make a basic page value count only in the basic set. Outside it,
                // every shown page, null included, falls to default and completes the alarm
                // settings. Inside the basic set, an unknown page changes nothing.
                case BasicSettingsPagesK6cm.Communication when isBasicSettings:
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                    break;
                case BasicSettingsPagesK6cm.Initial when isBasicSettings:
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                    break;
                case BasicSettingsPagesK6cm.Trigger when isBasicSettings:
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                    break;
                default:
                    if (!isBasicSettings) { MonitoringDevice.IsAlarmSettingsCompleted = true; }
                    break;
            }
        }
    }
}
