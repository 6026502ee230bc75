/*
 * Contract for a per-model set of settings pages. An implementation builds its page view models
 * through InitializePageViewModel from a shared container and an id, keyed by enum members, and
 * keeps them in DicSettingPages. Most lookups take isBasicSettings to pick the basic page list or
 * the other list, plus the currently shown page as an untyped object. CanWrite gates writing while
 * data is being acquired.
 */
using DDTool.UI.Common.PageView;
using System;
using System.Collections.Generic;

namespace DDTool.UI.Settings.BasicSettings
{
    internal interface ISettingPageByModel
    {
        /// <summary>
        /// 書き込み可能かどうか（データ取得中は書き込み不可）
        /// </summary>
        bool CanWrite { get; }

        DDTool.Domain.MonitoringDevice.IMonitoringDevice MonitoringDevice { get; set; }

        /// <summary>各モデルに該当するページのViewModel</summary>
        Dictionary<Enum, ISettingsPageViewModel> DicSettingPages { get; set; }

        /// <summary>
        /// ページのViewModel初期化
        /// </summary>
        /// <param name="serviceContainer">共有コンテナ</param>
        /// <param name="machineAndDeviceId">モードと機器番号のkey</param>
        Dictionary<Enum, ISettingsPageViewModel> InitializePageViewModel(Infrastructure.Utilities.SharedInstanceContainer serviceContainer, Guid machineAndDeviceId);

        KeyValuePair<Enum, ISettingsPageViewModel> GetFirstPage(bool isBasicSettings);

        ISettingsPageViewModel GetSettingsPageViewModel(bool isBasicSettings, object? shownPage);

        List<NamePlate> GetNamePlates(bool isBasicSettings, object? shownPage);

        /// <summary>
        /// Maps a page position to its page for the chosen list; the result is nullable.
        /// </summary>
        object? GetPageFromIndex(bool isBasicSettings, int index);

        int GetPageLength(bool isBasicSettings);

        void UpdateSettingState(bool isBasicSettings, object? shownPage);
    }
}
