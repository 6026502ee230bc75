/*
 * Confirms and carries out the deletion of one abnormal condition of one machine, with both ids
 * fixed at construction. OK is enabled only while machineService.CanOperate is true. On click it
 * removes the condition through the service, then moves the condition's folder, if it exists on
 * disk, to the Recycle Bin, and finally requests the popup to close. Cancel only requests closing.
 */
using DDTool.Application.Machine;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using Microsoft.VisualBasic.FileIO;                                // FileSystem.DeleteDirectory

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// 異常条件削除画面で使用するデータモデルクラスです
    /// </summary>
    internal class AbnormalConditionDeleteViewModel : PopupViewModelBase
    {
        /// <summary>
        /// プロジェクトサービス
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        ///  診断対象機器サービス
        /// </summary>
        private readonly IMachineService machineService;

        /// <summary>
        /// 診断対象機器ID
        /// </summary>
        private readonly Guid machineId;

        /// <summary>
        /// 削除対象の異常条件ID
        /// </summary>
        private readonly Guid abnormalId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer">サービスコンテナ</param>
        /// <param name="machineId">ビューの表示対象になる診断対象機器ID</param>
        /// <param name="abnormalId">削除対象の異常条件ID</param>
        internal AbnormalConditionDeleteViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.machineService = serviceContainer.GetItem<IMachineService>();
            this.machineId = machineId;
            // Both ids are stored as given; nothing here checks that the abnormal condition
            // belongs to that machine.
            this.abnormalId = abnormalId;
        }
        
        /// <summary>
        /// キャンセルボタンのデリゲートコマンド
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    this.cancelCommand = new DelegateCommand(
                        () =>
                        {
                            this.OnCancelClicked();
                        },
                        () =>
                        {
                            return true;
                        });
                }

                return this.cancelCommand;
            }
        }
        private DelegateCommand? cancelCommand;

        /// <summary>
        /// OKボタンのデリゲートコマンド
        /// </summary>
        public DelegateCommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new DelegateCommand(
                        () =>
                        {
                            this.OnOkClicked();
                        },
                        () =>
                        {
                            // Same CanOperate gate as the list's delete button, queried again
                            // while the dialog is open.
                            return this.machineService.CanOperate;
                        });
                }

                return this.okCommand;
            }
        }
        private DelegateCommand? okCommand;

        /// <summary>
        /// キャンセルボタンのイベント処理
        /// </summary>
        private void OnCancelClicked()
        {
            // データの変更処理を行わずビューを閉じる要求の発行
            this.RaiseCloseRequest();
        }

        /// <summary>
        /// OKボタンのイベント処理
        /// </summary>
        private void OnOkClicked()
        {
            // 対象の診断対象機器の異常条件コレクションで、指定した異常条件IDを持つ異常条件を消去する
            this.machineService.DeleteAbnormalCondition(this.machineId, abnormalId);

            // 異常条件フォルダが存在する場合はごみ箱へ移動する
            string abnormalFolderPath = this.projectService.Project.GetAbnormalFolderPath(this.machineId, this.abnormalId);
            // The folder path is built from the two ids after the model has been updated; when no
            // folder exists, only the model change happens.
            if (System.IO.Directory.Exists(abnormalFolderPath))
            {
                // With SendToRecycleBin the folder is moved to the Windows Recycle Bin rather than
                // erased. OnlyErrorDialogs shows a shell dialog only when something fails. The
                // model removal above has already been made by the time this runs.
                Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(
                    abnormalFolderPath,
                    Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs,
                    Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin
                );
            }

            // ビューを閉じる要求の発行
            this.RaiseCloseRequest();
        }
    }
}
