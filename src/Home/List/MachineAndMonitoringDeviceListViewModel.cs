/*
 * Backs the main table of machine and monitoring-device pairs. It gives the view a snapshot of the
 * project's pairs and a set of Guid-parameter commands for the row buttons. Each command is
 * created on first access. Its execute handler turns the click into an internal event whose sender
 * is the id, or a Tuple of machine id and abnormal-condition id, so subscribers open the actual
 * dialogs or screens. Enablement comes from machineService.CanOperate or from checks on the pair's
 * monitoring device. Most handlers, and every ItemChanged from machineDeviceService, then raise a
 * property-change notification through the base class.
 */
using System.Collections.ObjectModel;                   // ObservableCollection
using DDTool.Application.FeaturesAnalysis;
using DDTool.Application.Logging;
using DDTool.Application.Machine;
using DDTool.Application.MachineAndMonitoringDevices;
using DDTool.Application.Project;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.Binding;                         // DelegateCommand

namespace DDTool.UI.Home.List
{
    /// <summary>
    /// メイン画面（診断対象機器の一覧表示テーブル）で使用するデータを保持するクラスです
    /// </summary>
    internal class MachineAndMonitoringDeviceListViewModel : PropertyChangeNotifier
    {
        /// <summary>
        /// プロジェクトサービス
        /// </summary>
        private readonly IProjectService projectService;

        /// <summary>
        /// 診断対象機器データサービス
        /// </summary>
        private readonly IMachineAndMonitoringDevicesService machineDeviceService;

        /// <summary>
        /// 診断対象機器サービス
        /// </summary>
        private readonly IMachineService machineService;

        /// <summary>
        /// 特徴解析処理サービス
        /// </summary>
        private readonly IFeaturesAnalysisService featuresAnalysisService;

        /// <summary>
        /// ロギングサービス
        /// </summary>
        private readonly ILoggingService loggingService;

        /// <summary>
        /// 診断対象機器データ収集処理 読取開始ボタンのイベント：クリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? K7tmReadLogDataClicked;

        /// <summary>
        /// 診断対象機器データ収集処理 診断対象機器名の変更画面表示のイベント：
        /// 変更ボタンをクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? ChangeMachineNameClicked;

        /// <summary>
        /// 診断対象機器の削除ボタンクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? DeleteMachineClicked;

        /// <summary>
        /// 異常条件の追加ボタンクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? AddAbnormalConditionClicked;

        /// <summary>
        /// 異常条件リストの名称変更ボタンをクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? RenameAbnormalConditionClicked;

        /// <summary>
        /// 異常条件の削除ボタンクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? DeleteAbnormalConditionClicked;

        /// <summary>
        /// 基本設定画面表示ボタンをクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? BasicSettingsViewRequest;

        /// <summary>
        /// アラーム設定画面表示ボタンをクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler? AlarmSettingsViewRequest;

        /// <summary>
        /// 特徴解析画面表示ボタンクリック時に発火させるイベントハンドラを設定するプロパティです
        /// </summary>
        internal event EventHandler<string>? AnalysisViewRequested;
        
        /// <summary>
        /// 診断対象機器と監視装置 オブジェクトコレクション
        /// </summary>
        public ObservableCollection<MachineAndMonitoringDevice> MachineAndMonitoringDevices
        {
            get
            {
                // Builds a new ObservableCollection on every read by copying the project's current
                // Items. Edits to the returned collection never reach the project, and the table
                // only shows project changes after a notification makes the binding read this
                // property again.
                return new ObservableCollection<MachineAndMonitoringDevice>(this.projectService.Project.MachineAndMonitoringDevices.Items);
            }
        }

        /// <summary>
        /// 読み取り開始 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> ReadLogDataCommand
        {
            get
            {
                // The command is created once, on the first read, and the same instance is
                // returned afterwards, so the binding and later CanExecute queries always use one
                // object.
                if (this.readLogDataCommand == null)
                {
                    this.readLogDataCommand = new DelegateCommand<Guid>(
                        (machineId) =>
                        {
                            // The parameter is the machine id bound from the row and is forwarded
                            // unchanged to the handler that raises K7tmReadLogDataClicked.
                            this.OnReadLogDataClicked(machineId);
                        },
                        (machineId) =>
                        {
                            // Enablement depends on the device type, its basic settings and a
                            // folder on disk, all evaluated again by CanExecuteReadLogData every
                            // time this predicate runs.
                            return this.CanExecuteReadLogData(machineId);
                        });
                }

                return this.readLogDataCommand;
            }
        }
        private DelegateCommand<Guid>? readLogDataCommand;

        /// <summary>
        /// 変更 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> ChangeMachineNameClickedCommand
        {
            get
            {
                if (this.changeMachineNameClickedCommand == null)
                {
                    this.changeMachineNameClickedCommand = new DelegateCommand<Guid>(
                        (machineId) =>
                        {
                            this.OnChangeMachineNameClicked(machineId);
                        },
                        (machineId) =>
                        {
                            // Renaming a machine is allowed whenever machineService.CanOperate is
                            // true; the id itself is not looked up here, so any id gives the same
                            // answer.
                            return this.machineService.CanOperate;
                        });
                }

                return this.changeMachineNameClickedCommand;
            }
        }
        private DelegateCommand<Guid>? changeMachineNameClickedCommand;

        /// <summary>
        /// 削除 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> DeleteMachineClickedCommand
        {
            get
            {
                if (this.deleteMachineClickedCommand == null)
                {
                    this.deleteMachineClickedCommand = new DelegateCommand<Guid>(
                        (machineAndDeviceId) =>
                        {
                            // The id is passed straight through as the sender of
                            // DeleteMachineClicked without any lookup in the project.
                            this.OnDeleteMachineClicked(machineAndDeviceId);
                        },
                        (machineAndDeviceId) =>
                        {
                            // Deletion uses the same CanOperate gate as machine renaming and as
                            // adding, renaming and deleting abnormal conditions.
                            return this.machineService.CanOperate;
                        });
                }

                return this.deleteMachineClickedCommand;
            }
        }
        private DelegateCommand<Guid>? deleteMachineClickedCommand;

        /// <summary>
        /// 基本設定画面を表示 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> BasicSettingsButtonClickedCommand
        {
            get
            {
                if (this.basicSettingsButtonClickedCommand == null)
                {
                    this.basicSettingsButtonClickedCommand = new DelegateCommand<Guid>(
                        (machineAndDeviceId) =>
                        {
                            this.OnBasicSettingsButtonItemClicked(machineAndDeviceId);
                        },
                        (machineAndDeviceId) =>
                        {
                            // Always enabled, unlike the alarm, read, analysis and data
                            // registration buttons, whose checks all require
                            // IsBasicSettingsCompleted to be true.
                            return true;
                        });
                }

                return this.basicSettingsButtonClickedCommand;
            }
        }
        private DelegateCommand<Guid>? basicSettingsButtonClickedCommand;

        /// <summary>
        /// アラーム設定画面表示 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> AlarmSettingsButtonClickedCommand
        {
            get
            {
                if (this.alarmSettingsButtonClickedCommand == null)
                {
                    this.alarmSettingsButtonClickedCommand = new DelegateCommand<Guid>(
                        (machineAndDeviceId) =>
                        {
                            this.OnAlarmSettingsButtonItemClicked(machineAndDeviceId);
                        },
                        (machineAndDeviceId) =>
                        {
                            // Alarm settings stay disabled until the pair's monitoring device
                            // reports completed basic settings; an id with no matching pair also
                            // gives false.
                            return this.CanExecuteAlarmSettings(machineAndDeviceId);
                        });
                }

                return this.alarmSettingsButtonClickedCommand;
            }
        }
        private DelegateCommand<Guid>? alarmSettingsButtonClickedCommand;

        /// <summary>
        /// 異常条件を追加 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> AddAbnromalConditionClickedCommand
        {
            get
            {
                if (this.addAbnromalConditionClickedCommand == null)
                {
                    this.addAbnromalConditionClickedCommand = new DelegateCommand<Guid>(
                        (machineId) =>
                        {
                            // Receives a machine id and forwards it as the sender of
                            // AddAbnormalConditionClicked.
                            this.OnAddAbnromalConditionClicked(machineId);
                        },
                        (machineId) =>
                        {
                            return this.machineService.CanOperate;
                        });
                }

                return this.addAbnromalConditionClickedCommand;
            }
        }
        private DelegateCommand<Guid>? addAbnromalConditionClickedCommand;

        /// <summary>
        /// 特徴解析画面を表示 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> FeaturesAnalysisClickedCommand
        {
            get
            {
                if (this.featuresAnalysisClickedCommand == null)
                {
                    this.featuresAnalysisClickedCommand = new DelegateCommand<Guid>(
                        (abnormalId) =>
                        {
                            // Here the parameter is an abnormal-condition id, not a machine id;
                            // the handler resolves the machine itself before raising the event.
                            this.OnFeaturesAnalysisClicked(abnormalId);
                        },
                        (abnormalId) =>
                        {
                            // Enabled when some machine owns this abnormal condition and its
                            // paired monitoring device has completed basic settings.
                            return this.CanExecuteFeaturesAnalysis(abnormalId);
                        });
                }

                return this.featuresAnalysisClickedCommand;
            }
        }
        private DelegateCommand<Guid>? featuresAnalysisClickedCommand;
        
        /// <summary>
        /// データ登録 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> DataRegistrationClickedCommand
        {
            get
            {
                if (this.dataRegistrationClickedCommand == null)
                {
                    this.dataRegistrationClickedCommand = new DelegateCommand<Guid>(
                        (abnormalId) =>
                        {
                            this.OnDataRegistrationClicked(abnormalId);
                        },
                        (abnormalId) =>
                        {
                            // Data registration shares the feature-analysis predicate, so both
                            // buttons are enabled and disabled together for the same abnormal
                            // condition.
                            return this.CanExecuteFeaturesAnalysis(abnormalId);
                        });
                }

                return this.dataRegistrationClickedCommand;
            }
        }
        private DelegateCommand<Guid>? dataRegistrationClickedCommand;

        /// <summary>
        /// 名称変更 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> RenameAbnromalConditionClickedCommand
        {
            get
            {
                if (this.renameAbnromalConditionClickedCommand == null)
                {
                    this.renameAbnromalConditionClickedCommand = new DelegateCommand<Guid>(
                        (abnormalId) =>
                        {
                            this.OnRenameAbnromalConditionClicked(abnormalId);
                        },
                        (abnormalId) =>
                        {
                            // Renaming an abnormal condition is gated only by CanOperate, not by
                            // the device's basic settings.
                            return this.machineService.CanOperate;
                        });
                }

                return this.renameAbnromalConditionClickedCommand;
            }
        }
        private DelegateCommand<Guid>? renameAbnromalConditionClickedCommand;

        /// <summary>
        /// 削除 ボタンをクリックされた時に実行するハンドラを取得するデリゲートコマンド
        /// </summary>
        public DelegateCommand<Guid> DeleteAbnromalConditionClickedCommand
        {
            get
            {
                if (this.deleteAbnromalConditionClickedCommand == null)
                {
                    this.deleteAbnromalConditionClickedCommand = new DelegateCommand<Guid>(
                        (abnormalId) =>
                        {
                            this.OnDeleteAbnormalConditionClicked(abnormalId);
                        },
                        (abnormalId) =>
                        {
                            // Deleting an abnormal condition is gated the same way, and the id is
                            // not checked against the project here.
                            return this.machineService.CanOperate;
                        });
                }

                return this.deleteAbnromalConditionClickedCommand;
            }
        }
        private DelegateCommand<Guid>? deleteAbnromalConditionClickedCommand;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="serviceContainer">サービスコンテナ</param>
        internal MachineAndMonitoringDeviceListViewModel(SharedInstanceContainer serviceContainer)
        {
            // The services are resolved once from the container and kept in readonly fields, so
            // every command and handler below works against these same instances.
            this.projectService = serviceContainer.GetItem<IProjectService>();

            this.featuresAnalysisService = serviceContainer.GetItem<IFeaturesAnalysisService>();

            this.loggingService = serviceContainer.GetItem<ILoggingService>();

            this.machineDeviceService = serviceContainer.GetItem<IMachineAndMonitoringDevicesService>();
            // A change reported by the device service triggers this object's change notification
            // too, not only the clicks handled below.
            this.machineDeviceService.ItemChanged +=
                ((sender, e) =>
                {
                    this.RaisePropertyChanged();
                });

            this.machineService = serviceContainer.GetItem<IMachineService>();
        }

        /// <summary>
        /// 読取開始ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="machineId">対象の診断対象機器ID</param>
        private void OnReadLogDataClicked(Guid machineId)
        {
            // The Guid is boxed and passed as the event sender, with EventArgs.Empty as arguments,
            // so subscribers must unbox the sender to get the machine id.
            this.K7tmReadLogDataClicked?.Invoke(machineId, EventArgs.Empty);

            // Events are raised synchronously, so this notification is sent only after every
            // subscriber has returned, and whatever they changed is visible when bindings read
            // again.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// 読取開始ボタンのクリック可否を判定する処理
        /// </summary>
        /// <param name="machineId">対象の診断対象機器ID</param>
        /// <returns>判定結果 true:クリック実行可能 false:クリック実行不可</returns>
        private bool CanExecuteReadLogData(Guid machineId)
        {
            // A null result from GetItem, meaning no pair has this id, skips to the final false.
            MachineAndMonitoringDevice? machineAndMonitoringDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineId);
            if (machineAndMonitoringDevice != null)
            {
                // Both parts must hold: the device must be a K7tm and its basic settings must be
                // completed. Any other device type keeps the read button disabled.
                if (machineAndMonitoringDevice.MonitoringDevice is K7tm && machineAndMonitoringDevice.MonitoringDevice.IsBasicSettingsCompleted)
                {
                    // The logging service supplies the folder for this device's log data; a null
                    // result also ends in false.
                    string? logFileDataPath = this.loggingService.GetLoggingDataLocation(machineAndMonitoringDevice.MonitoringDevice);
                    if (logFileDataPath != null)
                    {
                        // Read is allowed only for a K7TM whose basic settings are complete and whose
                        // logging folder already exists on disk; a null path or a missing folder keeps
                        // the button disabled.
                        return Directory.Exists(logFileDataPath);
                    }
                }
            }

            // Reached for an unknown id, a non-K7tm device, incomplete basic settings or a null
            // logging path.
            return false;
        }

        /// <summary>
        /// 診断対象機器名 変更ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="machineId">対象の診断対象機器ID</param>
        private void OnChangeMachineNameClicked(Guid machineId)
        {
            // 診断対象機器名の"変更"ボタンクリック時のイベント
            this.ChangeMachineNameClicked?.Invoke(machineId, EventArgs.Empty);

            // Sent after every ChangeMachineNameClicked subscriber has returned, as in the other
            // click handlers that can change the project.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// 診断対象機器 削除ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="machineAndDeviceId">対象の診断対象機器ID</param>
        private void OnDeleteMachineClicked(Guid machineAndDeviceId)
        {
            // 診断対象機器名の"削除"ボタンクリック時のイベント
            this.DeleteMachineClicked?.Invoke(machineAndDeviceId, EventArgs.Empty);

            // Same order as the rename handler: the event first, then the change notification.
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// 基本設定画面表示ボタンクリック時のイベント発行
        /// </summary>
        /// <param name="machineAndDeviceId">対象の診断対象機器ID</param>
        private void OnBasicSettingsButtonItemClicked(Guid machineAndDeviceId)
        {
            // Only the event is raised; unlike the rename, delete, add and read handlers, no
            // property-change notification follows.
            this.BasicSettingsViewRequest?.Invoke(machineAndDeviceId, EventArgs.Empty);
        }

        /// <summary>
        /// アラーム設定画面表示ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="machineAndDeviceId">対象の診断対象機器ID</param>
        private void OnAlarmSettingsButtonItemClicked(Guid machineAndDeviceId)
        {
            // Same pattern as basic settings: the pair id goes out as the sender and nothing is
            // notified here.
            this.AlarmSettingsViewRequest?.Invoke(machineAndDeviceId, EventArgs.Empty);
        }

        /// <summary> 
        /// アラーム設定画面表示ボタンクリック可否を判定する処理
        /// </summary>
        /// <param name="machineAndDeviceId">対象の診断対象機器ID</param>
        /// <returns>判定結果 true:クリック実行可能 false:クリック実行不可</returns>
        private bool CanExecuteAlarmSettings(Guid machineAndDeviceId)
        {
            // 基本設定が完了しているか判定
            MachineAndMonitoringDevice? machineAndMonitoringDevice = this.projectService.Project.MachineAndMonitoringDevices.GetItem(machineAndDeviceId);
            if (machineAndMonitoringDevice != null)
            {
                // The answer comes solely from the monitoring device's basic settings state; the
                // machine and its abnormal conditions are not checked.
                return machineAndMonitoringDevice.MonitoringDevice.IsBasicSettingsCompleted;
            }
            // Unknown ids disable the button.
            return false;
        }

        /// <summary>
        /// 異常条件の追加ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="machineId">対象の診断対象機器ID</param>
        private void OnAddAbnromalConditionClicked(Guid machineId)
        {
            // Raised after the subscribers return, matching the other handlers that can change the
            // project.
            this.AddAbnormalConditionClicked?.Invoke(machineId, EventArgs.Empty);

            this.RaisePropertyChanged();
        }

        /// <summary>
        /// 特徴解析画面表示ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="abnormalId">対象の異常条件ID</param> 
        private void OnFeaturesAnalysisClicked(Guid abnormalId)
        {
            // 異常条件IDから診断対象機器ダイアグラムIDを取得
            Guid diagramId = this.machineDeviceService.GetMachineAndMonitoringDeviceId(abnormalId);

            // 特徴解析処理が可能かどうかチェックを行う
            if (this.featuresAnalysisService.CanStartFeaturesAnalysis(diagramId))
            {
                // CanStartFeaturesAnalysis is checked again at click time for the diagram id found
                // from the abnormal id. When it returns false the click does nothing and nothing
                // is reported from here.
                Tuple<Guid, Guid> values;                   // 診断対象機器ID,異常条件ID

                // 診断対象機器ID,異常条件IDを取得する
                Guid machineId = machineService.GetMachineId(abnormalId);
                // The machine id comes from machineService, separately from the diagram id used in
                // the check, and goes first in the tuple. The tuple becomes the sender of
                // AnalysisViewRequested, and the string argument tells subscribers which screen
                // was asked for.
                values = Tuple.Create(machineId, abnormalId);

                // イベント通知
                this.AnalysisViewRequested?.Invoke(values, "FeaturesAnalysis");
            }
        }

        /// <summary>
        /// データ登録ボタンをクリック時のイベントの発行処理
        /// </summary>
        /// <param name="abnormalId">対象の異常条件ID</param>
        private void OnDataRegistrationClicked(Guid abnormalId)
        {
            // 異常条件IDから診断対象機器ダイアグラムIDを取得
            Guid diagramId = this.machineDeviceService.GetMachineAndMonitoringDeviceId(abnormalId);

            // 特徴解析処理が可能かどうかチェックを行う
            if (this.featuresAnalysisService.CanStartFeaturesAnalysis(diagramId))
            {
                // Identical to the feature-analysis handler except for the string sent with the
                // event, which is the only thing that lets subscribers tell the two buttons apart.
                Tuple<Guid, Guid> values;                   // 診断対象機器ID,異常条件ID

                // 診断対象機器ID,異常条件IDを取得する
                Guid machineId = machineService.GetMachineId(abnormalId);
                values = Tuple.Create(machineId, abnormalId);

                // イベント通知
                this.AnalysisViewRequested?.Invoke(values, "DataRegistration");
            }
        }

        /// <summary>
        /// 特徴解析ボタンのクリック可否を判定する処理
        /// </summary>
        /// <param name="abnormalId">判定対象の異常条件ID</param>
        /// <returns>クリック可能な場合はtrue、クリック不可の場合はfalse</returns>
        private bool CanExecuteFeaturesAnalysis(Guid abnormalId)
        {
            // 指定した異常条件IDに紐づく診断対象機器と監視装置のセットを特定する            
            foreach (var pair in this.projectService.Project.MachineAndMonitoringDevices.Items)
            {
                // 保持している診断対象機器と監視装置のセットの中に、
                // 対象の診断対象機器が保持している異常条件コレクションの中に指定した異常条件IDを持つ異常条件がある場合は
                if (pair.Machine.AbnormalConditions.Items.Any(x => x.Id == abnormalId))
                {
                    // 対象の診断対象機器が保持している監視装置に対して、基本設定が完了しているか判定
                    if (pair.MonitoringDevice.IsBasicSettingsCompleted == true)
                    {
                        // Returns at the first pair whose machine holds this abnormal id and whose
                        // device has completed basic settings. A matching pair with incomplete
                        // settings does not stop the loop. Example: pair A (settings done,
                        // conditions {x}) and pair B (settings not done, conditions {y}): id x
                        // gives true, id y gives false.
                        return true;
                    }
                }
            }
            // Reached when no pair owns the id, when the collection is empty, or when every owning
            // pair has incomplete basic settings.
            return false;
        }

        /// <summary>
        /// 異常条件名の変更ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="abnormalId">対象の異常条件ID</param>
        private void OnRenameAbnromalConditionClicked(Guid abnormalId)
        {
            // Rename and delete send a Tuple of machine id and abnormal id as the sender, the same
            // two ids the rename and delete dialog view models take in their constructors. The
            // machine id is resolved here from the abnormal id.
            Tuple<Guid, Guid> values;   // 診断対象機器ID,異常条件ID

            // 診断対象機器ID,異常条件IDを取得する
            Guid machineId = this.machineService.GetMachineId(abnormalId);
            values = Tuple.Create(machineId, abnormalId);

            // EventArgs.Empty carries nothing; all the data is in the sender tuple.
            this.RenameAbnormalConditionClicked?.Invoke(values, EventArgs.Empty);

            this.RaisePropertyChanged();
        }

        /// <summary>
        /// 異常条件の削除ボタンクリック時のイベント発行処理
        /// </summary>
        /// <param name="abnormalId">対象の異常条件ID</param>
        private void OnDeleteAbnormalConditionClicked(Guid abnormalId)
        {
            Tuple<Guid, Guid> values;   // 診断対象機器ID,異常条件ID

            // 診断対象機器ID,異常条件IDを取得する
            Guid machineId = this.machineService.GetMachineId(abnormalId);
            // Built the same way as for rename, with the machine id first and the abnormal id
            // second.
            values = Tuple.Create(machineId, abnormalId);

            this.DeleteAbnormalConditionClicked?.Invoke(values, EventArgs.Empty);

            // Same order as rename: the event first, then the notification, which is raised after
            // the subscribers have finished.
            this.RaisePropertyChanged();
        }
    }
}
