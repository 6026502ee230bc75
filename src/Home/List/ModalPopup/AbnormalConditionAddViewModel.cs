/*
 * Holds the inputs of the add-abnormal-condition dialog for one machine: two name strings that the
 * view edits, a duplicate flag recomputed on each read, and Cancel and OK commands. OK is enabled
 * only while machineService.CanAddAbnormalCondition accepts the machine id and the current names.
 * On click it adds the condition through that service and then requests the popup to close.
 * Duplicate detection looks the machine up in the project on every read and asks the machine
 * itself. If the machine is no longer there, the getter requests closing instead.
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
    /// 異常条件の追加画面で使用するデータモデルクラスです
    /// </summary>
    internal class AbnormalConditionAddViewModel : PopupViewModelBase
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
        /// 異常条件群 ビュー用項目名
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
                // RaisePropertyChanged is called after SetProperty on every set, whatever
                // SetProperty does when the new value equals the old one.
                this.RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Starts empty, so the first OK and duplicate checks run with empty names until the user
        /// types.
        /// </summary>
        private string partsName = string.Empty;

        /// <summary>
        /// 異常状態 ビュー用項目名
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
                // Not stored: each read repeats the project lookup and the machine's name
                // comparison, and can request closing as a side effect.
                return this.ExistsSameNameAbnormalCondition();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer">サービスコンテナ</param>
        /// <param name="machineId">ビューの表示対象になる診断対象機器ID</param>
        internal AbnormalConditionAddViewModel(SharedInstanceContainer serviceContainer, Guid machineId)
        {
            this.projectService = serviceContainer.GetItem<IProjectService>();
            this.machineService = serviceContainer.GetItem<IMachineService>();
            // Only the machine id is kept; the pair is looked up again whenever it is needed, so a
            // pair removed while the dialog is open is noticed on the next duplicate check.
            this.machineId = machineId;
        }

        /// <summary>
        /// 追加する異常条件が診断対象機器で同一の異常条件が登録されている場合は
        /// trueを返却する
        /// </summary>
        /// <returns>判定結果 true:同一の項目あり false:同一の項目なし</returns>
        private bool ExistsSameNameAbnormalCondition()
        {
            // The pair is found by its Machine.Id, so the id given to the constructor must be the
            // machine's own id.
            MachineAndMonitoringDevice? machineAndMonitoringDevice =
                this.projectService.Project.MachineAndMonitoringDevices.Items.FirstOrDefault(item => item.Machine.Id == this.machineId);
            if (machineAndMonitoringDevice != null)
            {
                // 指定した診断対象機器の異常条件から、同一の異常条件群、異常状態を保持する異常条件データがあるかを判定してに返却する
                return machineAndMonitoringDevice.Machine.ExistsSameNameAbnormalCondition(this.PartsName, this.AbnormalName);
            }
            else
            {
                // A missing machine makes this getter ask the popup to close and report no
                // duplicate, so merely reading the alert property can close the dialog.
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
                            // Cancel is always available and changes no data.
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
                            // Re-evaluated with the current text whenever the command is queried;
                            // which names are acceptable is decided by the service.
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
            // 入力値をもとに、異常条件の追加処理を実施する
            this.machineService.AddAbnormalCondition(this.machineId, this.PartsName, this.AbnormalName);

            // ビューを閉じる要求の発行
            this.RaiseCloseRequest();
        }
    }
}
