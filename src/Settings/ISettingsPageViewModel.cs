using System.Threading.Tasks;

namespace DDTool.UI.Settings
{
    /// <summary>
    /// Contract every setting page implements. The host calls these around navigation and
    /// read/write runs.
    /// </summary>
    internal interface ISettingsPageViewModel
    {
        /// <summary>
        /// 設定ページ遷移ボタン活性状態（現ページ）
        /// </summary>
        bool CanForward { get; }

        /// <summary>
        /// デフォルトに戻ったときの処理
        /// </summary>
        void SetDefaultValues();

        /// <summary>
        /// 読込（取得）ボタンを押したときの処理
        /// </summary>
        void OnReadClicked();

        /// <summary>
        /// 書込（保存）ボタンを押したときの処理
        /// </summary>
        void OnWriteClicked();

        /// <summary>
        /// ホームページに戻ったときの処理（ページ変更後、ページ変更イベント後に通る）
        /// </summary>
        void PostExecuteOnGoHome();

        /// <summary>
        /// 前のページに戻ったときの処理（ページ変更後、ページ変更イベント後に通る）
        /// </summary>
        void PostExecuteOnBack();

        /// <summary>
        /// 設定書き込み・取得の前処理
        /// </summary>
        /// <returns>falseの場合は書き込み・取得ボタンの処理をキャンセルする</returns>
        Task<bool> PreExecuteOnProgress();

        /// <summary>
        /// 設定書き込み・取得の後処理（完了画面が閉じられたときに通る）
        /// </summary>
        void PostExecuteOnProgress();
    }
}
