/*
 * Builds the K7DD's page view models, keyed by page enum value, and answers the settings shell's
 * questions about page order, count, index-to-page mapping and step plates from that dictionary
 * and the device's completion flags. InitializePageViewModel must run before CanWrite,
 * GetFirstPage or GetSettingsPageViewModel, because they read the dictionary or the alarm view
 * model it stores. UpdateSettingState only raises the completion flags that GetNamePlates reads
 * back.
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
    /// Setting pages of the K7DD: communication, initial and trigger settings, then the alarm
    /// settings.
    /// </summary>
    class K7ddSettingPage : ISettingPageByModel
    {
        public IMonitoringDevice MonitoringDevice { get; set; }

        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// Set by InitializePageViewModel.
        /// </summary>
        private AlarmSettingsK7DDViewModel alarmSettingsK7DDViewModel;

        /// <summary>
        /// Reads the alarm view model stored by InitializePageViewModel, so it cannot be read
        /// before that call.
        /// </summary>
        public bool CanWrite => alarmSettingsK7DDViewModel.CanWrite;

        public K7ddSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            // The alarm page follows the basic pages in the dictionary.
            return isBasicSettings ? DicSettingPages.First() : DicSettingPages.ElementAtOrDefault(GetPageLength(true));
        }

        /// <summary>
        /// Each plate's completion mark comes from the device flag, and its current mark from a
        /// type-and-value match on shownPage. A shownPage of any other type marks no plate as
        /// current.
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object? shownPage)
        {
            if (isBasicSettings)
            {
                return new List<NamePlate>
                {
                    new(ResourceManagers.GetApplicationString("CommunicationSettings"), MonitoringDevice.IsCommunicationSettingsCompleted,
                        shownPage is BasicSettingsPages.Communication),
                    new(ResourceManagers.GetApplicationString("InitialSettings"), MonitoringDevice.IsInitialSettingsCompleted,
                        shownPage is BasicSettingsPages.Initial),
                    new(ResourceManagers.GetApplicationString("TriggerSettings"), MonitoringDevice.IsTriggerSettingsCompleted,
                        shownPage is BasicSettingsPages.Trigger),
                };
            }
            return new List<NamePlate>
            {
                new(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPages.AlarmSettings),
            };
        }

        public object? GetPageFromIndex(bool isBasicSettings, int index)
        {
            // Enum.ToObject does not check that the value is defined, so an index past the last
            // page gives an undefined enum value rather than an exception.
            return isBasicSettings
                ? (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index)
                : (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
        }

        public int GetPageLength(bool isBasicSettings)
        {
            // Counts the enum's names. GetFirstPage uses the basic count as the dictionary
            // position of the alarm page.
            return isBasicSettings ? Enum.GetNames(typeof(BasicSettingsPages)).Length : Enum.GetNames(typeof(AlarmSettingsPages)).Length;
        }

        /// <summary>
        /// A page that is not in the set gives the alarm page.
        /// </summary>
        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object? shownPage)
        {
            // Falls back to the alarm view model for null, non-enum or unknown pages, whichever
            // settings side is asked.
            return shownPage is Enum page && DicSettingPages.TryGetValue(page, out var viewModel) ? viewModel : alarmSettingsK7DDViewModel;
        }

        /// <summary>
        /// Each call makes new view models and replaces both the dictionary and the stored alarm
        /// view model.
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            // Basic pages first, then the alarm page: GetFirstPage depends on this order.
            var dicSettingPages = new Dictionary<Enum, ISettingsPageViewModel>
            {
                { BasicSettingsPages.Communication, new CommunicationSettingsK7ViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPages.Initial, new InitialSettingsK7DDViewModel(serviceContainer, machineAndDeviceId) },
                { BasicSettingsPages.Trigger, new TriggerSettingsViewModel(serviceContainer, machineAndDeviceId) },
                { AlarmSettingsPages.AlarmSettings, alarmSettingsK7DDViewModel = new AlarmSettingsK7DDViewModel(serviceContainer, machineAndDeviceId) },
            };
            DicSettingPages = dicSettingPages;
            return dicSettingPages;
        }

        /// <summary>
        /// Flags are only ever set to true here. Clearing them is left to the pages themselves.
        /// </summary>
        public void UpdateSettingState(bool isBasicSettings, object? shownPage)
        {
            switch (shownPage)
            {
                case BasicSettingsPages.Communication when isBasicSettings:
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                    break;
                case BasicSettingsPages.Initial when isBasicSettings:
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                    break;
                case BasicSettingsPages.Trigger when isBasicSettings:
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                    break;
                // Every page on the alarm side lands here, including null. A basic page passed
                // with isBasicSettings false also lands here: for example, (false,
                // BasicSettingsPages.Trigger) fails its guard and sets the alarm flag. An
                // unmatched page on the basic side sets nothing.
                default:
                    if (!isBasicSettings) { MonitoringDevice.IsAlarmSettingsCompleted = true; }
                    break;
            }
        }
    }
}
