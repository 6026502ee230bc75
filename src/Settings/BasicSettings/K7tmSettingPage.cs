/*
 * Supplies the settings screen with one monitoring device's pages: communication, initial and
 * reference-resistance basic pages keyed by BasicSettingsPagesK7TM, plus one alarm page keyed by
 * AlarmSettingsPages. InitializePageViewModel must run before GetFirstPage,
 * GetSettingsPageViewModel or CanWrite, since it fills DicSettingPages and the alarm view model
 * field those members read. UpdateSettingState sets completion flags on the shared
 * MonitoringDevice and GetNamePlates reads them back; the reference-resistance page has no flag of
 * its own and uses the trigger flag.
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
    /// モータマネージャ用設定ページ
    /// </summary>
    class K7tmSettingPage : ISettingPageByModel
    {
        /// <summary>診断モデル</summary>
        public IMonitoringDevice MonitoringDevice { get; set; }

        /// <summary>診断設定のページ</summary>
        public Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// Assigned only in InitializePageViewModel; CanWrite and the fallback in
        /// GetSettingsPageViewModel both depend on it.
        /// </summary>
        private AlarmSettingsK7TMViewModel alarmSettingsViewModel;

        /// <summary>設定書き込み可能ならTrue</summary>
        public bool CanWrite => alarmSettingsViewModel.CanWrite;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public K7tmSettingPage(IMonitoringDevice monitoringDevice)
        {
            MonitoringDevice = monitoringDevice;
        }

        /// <summary>
        /// ネームプレートを取得する
        /// </summary>
        public List<NamePlate> GetNamePlates(bool isBasicSettings, object shownPage)
        {
            var list = new List<NamePlate>();

            if (isBasicSettings)
            {
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("CommunicationSettings"),
                    MonitoringDevice.IsCommunicationSettingsCompleted,
                    shownPage is BasicSettingsPagesK7TM.Communication));
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("InitialSettings"),
                    MonitoringDevice.IsInitialSettingsCompleted,
                    shownPage is BasicSettingsPagesK7TM.Initial));
                // The completion state shown here is the trigger flag, which UpdateSettingState
                // sets for this page, so the two places must stay paired.
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("ReferenceResistanceSettings"),
                    MonitoringDevice.IsTriggerSettingsCompleted,
                    shownPage is BasicSettingsPagesK7TM.ReferenceResistance));
            }
            else
            {
                // The alarm side always yields a single plate.
                list.Add(new NamePlate(ResourceManagers.GetApplicationString("AlarmSettings"), MonitoringDevice.IsAlarmSettingsCompleted,
                    shownPage is AlarmSettingsPages.AlarmSettings));
            }

            return list;
        }

        /// <summary>
        /// ページ数を取得する
        /// </summary>
        public int GetPageLength(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // This name count is also the offset GetFirstPage uses to reach the alarm entry.
                return Enum.GetNames(typeof(BasicSettingsPagesK7TM)).Length;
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
                if (shownPage is BasicSettingsPagesK7TM.Communication)
                {
                    return DicSettingPages[BasicSettingsPagesK7TM.Communication];
                }
                else if (shownPage is BasicSettingsPagesK7TM.Initial)
                {
                    return DicSettingPages[BasicSettingsPagesK7TM.Initial];
                }
                else if (shownPage is BasicSettingsPagesK7TM.ReferenceResistance)
                {
                    return DicSettingPages[BasicSettingsPagesK7TM.ReferenceResistance];
                }
            }

            // Returned for every non-basic request and for a basic page matching none of the three
            // checks.
            return alarmSettingsViewModel;
        }

        /// <summary>
        /// 設定のページViewModelを初期化する
        /// </summary>
        public Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(SharedInstanceContainer serviceContainer, Guid machineAndDeviceId)
        {
            //各設定項目ページViewModelを初期化する
            var dicSettingPages = new Dictionary<Enum, ISettingsPageViewModel>();
            dicSettingPages.Add(BasicSettingsPagesK7TM.Communication, new CommunicationSettingsK7TMViewModel(serviceContainer, machineAndDeviceId));
            dicSettingPages.Add(BasicSettingsPagesK7TM.Initial, new InitialSettingsK7TMViewModel(serviceContainer, machineAndDeviceId));
            dicSettingPages.Add(BasicSettingsPagesK7TM.ReferenceResistance, new ReferenceResistanceSettingsK7TMViewModel(serviceContainer, machineAndDeviceId, null));
            // Boxed enum keys of different types never collide, since enum equality compares type
            // as well as value.
            dicSettingPages.Add(AlarmSettingsPages.AlarmSettings, alarmSettingsViewModel = new AlarmSettingsK7TMViewModel(serviceContainer, machineAndDeviceId));

            // Stored before returning so this object's lookups use the same instances the caller
            // receives.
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
                if (shownPage is BasicSettingsPagesK7TM.Communication)
                {
                    MonitoringDevice.IsCommunicationSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPagesK7TM.Initial)
                {
                    MonitoringDevice.IsInitialSettingsCompleted = true;
                }
                else if (shownPage is BasicSettingsPagesK7TM.ReferenceResistance)
                {
                    // The reference-resistance page records completion in the trigger flag;
                    // GetNamePlates reads the same flag for its plate.
                    MonitoringDevice.IsTriggerSettingsCompleted = true;
                }
            }
            else
            {
                // Any non-basic call marks alarm settings complete regardless of shownPage; a
                // basic call with an unmatched page sets nothing.
                MonitoringDevice.IsAlarmSettingsCompleted = true;
            }
        }

        /// <summary>
        /// 最初のページを取得する
        /// </summary>
        public KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings)
        {
            if (isBasicSettings)
            {
                // Depends on insertion-order enumeration so the communication page, added first,
                // comes back.
                return DicSettingPages.First();
            }
            else
            {
                // With three names in BasicSettingsPagesK7TM, index 3 skips the three basic
                // entries and lands on the alarm entry, the fourth added; past the end it yields a
                // default pair with null key and value.
                return DicSettingPages.ElementAtOrDefault(GetPageLength(true));
            }
        }

        /// <summary>
        /// 選択中のページを取得する
        /// </summary>
        public object GetPageFromIndex(bool isBasicSettings, int index)
        {
            if (isBasicSettings)
            {
                // Enum.ToObject accepts any int, so an index with no named member gives a value
                // that matches no page check.
                return (BasicSettingsPagesK7TM)Enum.ToObject(typeof(BasicSettingsPagesK7TM), index);
            }
            else
            {
                return (AlarmSettingsPages)Enum.ToObject(typeof(AlarmSettingsPages), index);
            }
        }
    }
}
