/*
 * Holds the inputs of the rename dialog for one abnormal condition. The constructor copies the
 * condition's current names into both the editable fields and readonly originals, so the view
 * opens pre-filled and IsModified can compare against them. The duplicate alert shows only when
 * the names differ from the originals and the machine already has a condition with those names. OK
 * is enabled by the same service check used for adding; on click it renames through machineService
 * and requests the popup to close. Cancel just requests closing.
 */
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// 異常条件の追加リストのタイトル変更画面で使用するデータモデルクラスです
    /// </summary>
    internal class AbnormalConditionRenameViewModel : PopupViewModelBase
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
        /// 異常条件ID
        /// </summary>
        private readonly Guid abnormalId;

        /// <summary>
        /// 異常条件群 変更前の項目名
        /// </summary>
        private readonly string previousPartsName;

        /// <summary>
        /// 異常状態 変更前の項目名
        /// </summary>
        private readonly string previousAbnormalName;

        /// <summary>
        /// 異常条件群、異常状態 変更したかを判定するプロパティ
        /// </summary>
        /// <returns>判定結果 true:変更した false：変更しない</returns>
        private bool IsModified
        {
            get
            {
                // Ordinal string comparison of both fields against the values captured at
                // construction, so typing a name back to its original gives false again. Example:
                // opened with "Pump"/"Leak" and edited to "Pump"/"Noise" gives true.
                return this.previousPartsName != this.PartsName || this.previousAbnormalName != this.AbnormalName;
            }
        }

        /// <summary>
        /// 診断対象機器名 ビュー用項目名
        /// </summary>
        public string PartsName
        {
            get
            {
                return this.partsName;
            }
            set
            {
                this.SetProperty(ref this.partsName, value);
                // As in the add dialog, a notification is raised after SetProperty on every set.
                this.RaisePropertyChanged();
            }
        }
        private string partsName = string.Empty;

        /// <summary>
        /// 異常状態
        /// </summary>
        public string AbnormalName
        {
            get
            {
                return this.abnormalName;
            }
            set
            {
                this.SetProperty(ref this.abnormalName, value);
                this.RaisePropertyChanged();
            }
        }
        private string abnormalName = string.Empty;
        
        /// <summary>
        /// 同一の「異常条件群」と「異常条件」を指定した異常条件があるかを
        /// 判定するプロパティです。
        /// </summary>
        /// <returns>判定結果 true:同一の異常条件あり false:同一の異常条件なし</returns>
        public bool ShowAbnormalConditionAlert
        {
            get
            {
                // Both conditions must hold. While the names are still as loaded, and so carried
                // by the condition being renamed itself, no alert is shown.
                return this.ExistsSameNameAbnormalCondition() && this.IsModified;
            }
        }
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer">サービスコンテナ</param>
        /// <param name="machineId">ビューの表示対象になる診断対象機器ID</param>
        /// <param name="abnormalId">ビューの表示対象になる異常条件ID</param>
        internal AbnormalConditionRenameViewModel(SharedInstanceContainer serviceContainer, Guid machineId, Guid abnormalId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.machineService = serviceContainer.GetItem<IMachineService>();
            this.machineId = machineId;
            this.abnormalId = abnormalId;

            // The pair is looked up with GetItem using the machine id, then the condition inside
            // it. A miss at either step leaves abnormalCondition null, and both names start as
            // empty strings.
            AbnormalCondition? abnormalCondition = this.projectService.Project.MachineAndMonitoringDevices.GetItem(this.machineId)?.Machine.AbnormalConditions.GetItem(this.abnormalId);
            this.previousPartsName = abnormalCondition?.PartsName ?? "";
            // The backing fields are written directly, bypassing the setters, so no notifications
            // are raised during construction and the previous and current values start out equal.
            this.partsName = this.previousPartsName;
            this.previousAbnormalName = abnormalCondition?.AbnormalName ?? "";
            this.abnormalName = this.previousAbnormalName;
        }

        /// <summary>
        /// 変更する異常条件が診断対象機器で同一の異常条件が登録されている場合は
        /// trueを返却する
        /// </summary>
        /// <returns>判定結果 true:同一の項目あり false:同一の項目なし</returns>
        private bool ExistsSameNameAbnormalCondition()
        {
            // Found by Machine.Id, as in the add dialog.
            MachineAndMonitoringDevice? machineAndMonitoringDevice =
                this.projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == this.machineId);
            if (machineAndMonitoringDevice != null)
            {
                // 指定した診断対象機器の異常条件から、同一の異常条件群、異常状態を保持する異常条件データがあるかを判定してに返却する
                return machineAndMonitoringDevice.Machine.ExistsSameNameAbnormalCondition(this.PartsName, this.AbnormalName);
            }
            else
            {
                // If the machine is gone, reading the alert property closes the dialog and reports
                // no duplicate.
                this.RaiseCloseRequest();
                return false;
            }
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
                            // Cancel is always enabled and leaves the condition unchanged.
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
                            // Uses the service's add check with the machine id and the current
                            // names; the abnormal id is not passed, so the condition being renamed
                            // is not singled out in this check.
                            return this.machineService.CanAddAbnormalCondition(this.machineId, this.PartsName, this.AbnormalName);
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
            // 入力値をもとに、異常条件の名称変更処理を実施する
            this.machineService.RenameAbnormalCondition(this.machineId, this.abnormalId, this.PartsName, this.AbnormalName);

            // ビューを閉じる要求の発行
            this.RaiseCloseRequest();
        }
    }
}
