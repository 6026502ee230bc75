/*
 * Supplies the settings screen with one monitoring device's pages: three basic pages
 * (communication, initial, trigger) keyed by BasicSettingsPages and one alarm page keyed by
 * AlarmSettingsPages, each backed by a view model. InitializePageViewModel must run first, because
 * it fills DicSettingPages and the alarm view model field that GetFirstPage,
 * GetSettingsPageViewModel and CanWrite read. The isBasicSettings flag chooses which enum is in
 * play. UpdateSettingState writes completion flags onto the shared MonitoringDevice, and
 * GetNamePlates reads them back to show each page's state.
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
    /// 汎用型症状診断エッジコンピュータV2用設定ページ
    /// </summary>
    class K7geSettingPage : ISettingPageByModel
    {
        /// <summary>診断モデル</summary>
        public IMonitoringDevice MonitoringDevice { get; set; }

        /// <summary>診断設定のページ</summary>
        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// Set only inside InitializePageViewModel; both CanWrite and the fallback return of
        /// GetSettingsPageViewModel read it, so both need initialization to have run.
        /// </summary>
        private AlarmSettingsK7GEViewModel alarmSettingsK7GEViewModel;

        /// <summary>設定書き込み可能ならTrue</summary>
        public bool CanWrite => alarmSettingsK7GEViewModel.CanWrite;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public K7geSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        /// <summary>
        /// 最初のページを取得する
        /// </summary>
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // The basic pages are added first in InitializePageViewModel, so this relies on
                // the dictionary enumerating entries in insertion order to yield the communication
                // page.
                return DicSettingPages.First();
            }
            else
            {
                // Uses the basic enum's name count as the index: with the three basic entries
                // added and three names in BasicSettingsPages, index 3 is the alarm entry. Past
                // the end, the default pair with null key and value comes back.
                return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
            }
        }

        /// <summary>
        /// ネームプレートを取得する
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {
            var list = new List<NamePlate>();

            if (isBasicSettings)
            {
                // The constant pattern matches only a boxed BasicSettingsPages of that value, so
                // an int or another enum type never marks a plate as shown.
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"),
                    MonitoringDevice.IsCommunicationSettingsCompleted,
                    shownPage is BasicSettingsPages.Communication));
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"),
                    MonitoringDevice.IsInitialSettingsCompleted,
                    shownPage is BasicSettingsPages.Initial));
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("TriggerSettings"),
                    MonitoringDevice.IsTriggerSettingsCompleted,
                    shownPage is BasicSettingsPages.Trigger));
            }
            else
            {
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPages.AlarmSettings));
            }

            return list;
        }

        /// <summary>
        /// 選択中のページを取得する
        /// </summary>
        public object GetPageFromIndex(int index)
        {
            // Enum.ToObject does not check range, so an index with no named member still yields a
            // value, one that matches none of the page checks.
            return (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index);
        }

        /// <summary>
        /// 選択中のページを取得する
        /// </summary>
        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            if (isBasicSettings)
            {
                return (BasicSettingsPages)Enum.ToObject(typeof(BasicSettingsPages), index);
            }
            else
            {
                return (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
            }
        }

        /// <summary>
        /// ページ数を取得する
        /// </summary>
        public int GetPageLength(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // Counts names, not distinct values; GetFirstPage also uses this count as the
                // offset of the alarm entry.
                return Enum.GetNames(typeof(BasicSettingsPages)).Length;
            }
            else
            {
                return Enum.GetNames(typeof(AlarmSettingsPages)).Length;
            }
        }

        /// <summary>
        /// 設定のページViewModelを取得する
        /// </summary>
        public ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPages.Communication)
                {
                    return DicSettingPages[BasicSettingsPages.Communication];
                }
                else if (shownPage is BasicSettingsPages.Initial)
                {
                    return DicSettingPages[BasicSettingsPages.Initial];
                }
                else if (shownPage is BasicSettingsPages.Trigger)
                {
                    return DicSettingPages[BasicSettingsPages.Trigger];
                }
            }

            // Reached by every non-basic request and by any basic request matching none of the
            // three checks, so an unrecognized basic page resolves to the alarm view model.
            return alarmSettingsK7GEViewModel;
        }

        /// <summary>
        /// 設定のページViewModelを初期化する
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            //各設定項目ページViewModelを初期化する
            var dicSettingPages = new Dictionary<Enum, ISettingsPageViewModel>();
            dicSettingPages.Add(BasicSettingsPages.Communication, new CommunicationSettingsK7GEViewModel(serviceContainer, machineAndDeviceId));
            dicSettingPages.Add(BasicSettingsPages.Initial, new InitialSettingsK7GEViewModel(serviceContainer, machineAndDeviceId));
            dicSettingPages.Add(BasicSettingsPages.Trigger, new TriggerSettingsK7GEViewModel(serviceContainer, machineAndDeviceId));
            // Keys of different enum types stay distinct even with equal underlying numbers,
            // because boxed enum equality compares the type too.
            dicSettingPages.Add(AlarmSettingsPages.AlarmSettings, alarmSettingsK7GEViewModel = new AlarmSettingsK7GEViewModel(serviceContainer, machineAndDeviceId));

            DicSettingPages = dicSettingPages;

            return dicSettingPages;
        }

        /// <summary>
        /// 設定状態を更新する
        /// </summary>
        public void UpdateSettingState(bool isBasicSettings, object shownPage)
        {
            if (isBasicSettings)
            {
                if (shownPage is BasicSettingsPages.Communication)
                {
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPages.Initial)
                {
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPages.Trigger)
                {
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                }
            }
            else
            {
                // Any non-basic call marks alarm settings complete whatever shownPage is, while a
                // basic call with an unmatched page changes no flag.
                MonitoringDevice.IsAlarmSettingsCompleted = true;
            }
        }
    }
}
