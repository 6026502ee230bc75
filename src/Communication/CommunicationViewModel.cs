/*
 * Runs communication with a monitoring device behind modal popups. Each call shows a busy popup,
 * awaits the supplied async operation, closes the popup, and then shows a canceled, error or
 * completed popup according to the result. The constructor picks a communication service from the
 * container by device type. GetMachineConditionData chains these calls into a log-capture
 * sequence: prepare, stop, start, wait for a full buffer, stop, then read the log in repeated
 * chunks into a SequentialReadModel. It returns (null, null) at the first step that fails. Every
 * operation and cancel request uses one cancel id fixed for this object's lifetime.
 */
using DDTool.Domain.Communication;
using DDTool.Domain.MonitoringDevice.K6CM;
using DDTool.Domain.MonitoringDevice.K6PM;
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.Domain.MonitoringDevice.K7GE;
using DDTool.Domain.MonitoringDevice.K7TM;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using DDTool.UI.Common.PopupWindow;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DDTool.UI.Communication;

internal class CommunicationViewModel : PropertyChangeNotifier
{
    private readonly IModalPopupService modalPopupService;
    private readonly ICommunicationService communicationService;
    private readonly K7dd k7dd;
    private readonly K7ge k7ge;
    private readonly K6pm k6pm;
    private readonly K6cm k6cm;
    private readonly K7tm k7tm;
    /// <summary>
    /// Created once per instance and passed to every operation and every Cancel or
    /// CancelRepetitionProcess call. A cancel from any popup therefore targets whichever operation
    /// is running under this id.
    /// </summary>
    private readonly Guid communicationCancelId = Guid.NewGuid();
    private CommunicatingViewModel communicatingViewModel;
    private IMonitoringDevice MonitoringDevice { get; set; }
    /// <summary>
    /// Non-null only when the device is a K7dd. The log-capture methods read its
    /// SlaveAddress.Value, so they expect a K7dd device.
    /// </summary>
    private IModbusRtuSlave ModbusRtuSlave => this.k7dd;

    internal CommunicationViewModel(SharedInstanceContainer serviceContainer, IMonitoringDevice monitoringDevice)
    {
        this.modalPopupService = serviceContainer.GetItem<IModalPopupService>();
        this.MonitoringDevice = monitoringDevice;

        // Types are tested in the order K6pm, K6cm, K7dd, K7ge, K7tm, and only the first match
        // sets the service and its typed field. If no type matches, communicationService stays
        // null.
        if (monitoringDevice is K6pm k6pm)
        {
            this.communicationService = serviceContainer.GetItem<IK6pmCommunicationService>();
            this.k6pm = k6pm;
        }
        else if (monitoringDevice is K6cm k6cm)
        {
            this.communicationService = serviceContainer.GetItem<IK6cmCommunicationService>();
            this.k6cm = k6cm;
        }
        else if (monitoringDevice is K7dd k7dd)
        {
            this.communicationService = serviceContainer.GetItem<IK7ddCommunicationService>();
            this.k7dd = k7dd;
        }
        else if (monitoringDevice is K7ge k7ge)
        {
            this.communicationService = serviceContainer.GetItem<IK7geCommunicationService>();
            this.k7ge = k7ge;
        }
        else if (monitoringDevice is K7tm k7tm)
        {
            this.communicationService = serviceContainer.GetItem<IK7tmCommunicationService>();
            this.k7tm = k7tm;
        }
    }

    /// <summary>
    /// 通信中モーダルポップアップを表示しながら、通信を実行します
    /// </summary>
    /// <param name="communicationMethodAsync">実行するasyncメソッドの参照を指定します</param>
    /// <param name="sequentialReadModel">繰り返し通信の場合に指定します。繰り返し通信モデルのインスタンスへの参照を指定します。</param>
    /// <param name="confirmCompleted">完了をConfirmするか否かを指定します</param>
    /// <param name="forRepetitionProcess">繰り返し処理の場合、true指定</param>
    /// <returns>タスククラス</returns>
    internal async Task<CommunicationResults<T>> ShowCommunicatingWith<T>(Func<Guid, Task<CommunicationResults<T>>> communicationMethodAsync, SequentialReadModel sequentialReadModel = null, bool confirmCompleted = true, bool forRepetitionProcess = false)
    {
        // The busy popup and its cancel handler are set up before the operation starts. The result
        // is returned whatever popup follows.
        this.ShowCommunicating(sequentialReadModel, forRepetitionProcess);
        var result = await communicationMethodAsync(this.communicationCancelId);
        this.CloseCommunicating();
        this.ShowOnPostCommunication(result, confirmCompleted);
        return result;
    }

    /// <summary>
    /// 通信中モーダルポップアップを表示しながら、通信を実行します
    /// </summary>
    /// <param name="communicationMethodAsync">実行するasyncメソッドの参照を指定します</param>
    /// <param name="sequentialReadModel">繰り返し通信の場合に指定します。繰り返し通信モデルのインスタンスへの参照を指定します。</param>
    /// <param name="confirmCompleted">完了をConfirmするか否かを指定します</param>
    /// <param name="forRepetitionProcess">繰り返し処理の場合、true指定</param>
    /// <returns>タスククラス</returns>
    internal async Task<CommunicationResults> ShowCommunicatingWith(Func<Guid, Task<CommunicationResults>> communicationMethodAsync, SequentialReadModel sequentialReadModel = null, bool confirmCompleted = true, bool forRepetitionProcess = false)
    {
        this.ShowCommunicating(sequentialReadModel, forRepetitionProcess);
        var result = await communicationMethodAsync(this.communicationCancelId);
        this.CloseCommunicating();
        this.ShowOnPostCommunication(result, confirmCompleted);
        return result;
    }

    /// <summary>
    /// 通信中モーダルポップアップを表示しながら、通信を実行します
    /// </summary>
    /// <param name="communicationMethodAsync">実行するasyncメソッドの参照を指定します</param>
    /// <param name="actionAfterCompleted">通信完了Confirmの後に実行したいアクションを指定します。</param>
    /// <returns>タスククラス</returns>
    internal async Task<CommunicationResults> ShowCommunicatingWith(Func<Guid, Task<CommunicationResults>> communicationMethodAsync, Action actionAfterCompleted)
    {
        // Has no sequential model and is not a repetition, so a cancel here maps to Cancel. The
        // completed confirmation is always requested.
        this.ShowCommunicating();
        var result = await communicationMethodAsync(this.communicationCancelId);
        this.CloseCommunicating();
        this.ShowOnPostCommunication(result, true, actionAfterCompleted);
        return result;
    }

    /// <summary>
    /// Each step shows its own error or canceled popup before this method returns (null, null). The
    /// steps pass confirmCompleted false, so only the final Completed popup appears on success.
    /// </summary>
    internal async Task<(List<List<short>>, DateTime?)> GetMachineConditionData(IReadOnlyDictionary<int, int> featuresChannelIndexes, LogTypes logType = LogTypes.Normal)
    {
        if (!(await this.PrepareForLogCapture(logType)))
        {
            return (null, null);
        }

        if (!(await this.StartOrStopLogCollectingOnMonitoringDevice(false, logType)))
        {
            return (null, null);
        }

        // Local time, taken after the first stop succeeds and before the start request is sent.
        var captureDateTime = DateTime.Now;
        if (!(await this.StartOrStopLogCollectingOnMonitoringDevice(true, logType)))
        {
            return (null, null);
        }

        if(!(await this.WaitDeviceLogBufferFull(logType)))
        {
            return (null, null);
        }

        if (!(await this.StartOrStopLogCollectingOnMonitoringDevice(false, logType)))
        {
            return (null, null);
        }

        // The model is built from featuresChannelIndexes and is filled by ReadDeviceLog. Its Data
        // values become the returned lists, in the model's enumeration order.
        var deviceLogModel = new SequentialReadModel(featuresChannelIndexes);
        if(!(await this.ReadDeviceLog(deviceLogModel, logType)))
        {
            return (null, null);
        }

        // データが存在しない場合にはnull返却
        if(!deviceLogModel.Data.Any())
        {
            // No popup is shown in this case.
            return (null, null);
        }

        this.ShowCommunicationConfirmation(CommunicationConfirmContents.Completed);
        return (deviceLogModel.Data.Select(p => p.Value).ToList(), captureDateTime);
    }

    /// <summary>
    /// 通信結果に応じたモーダルポップアップを表示
    /// </summary>
    /// <param name="results">通信結果クラス</param>
    /// <param name="confirmCompleted">Confirmの要否. true指定で、Confirmを表示</param>
    /// <param name="actionAfterCompleted">通信完了Confirmの後に実行したいアクションを指定します。</param>
    public void ShowOnPostCommunication(CommunicationResults results, bool confirmCompleted = true, Action actionAfterCompleted = null)
    {
        // Priority is canceled, then error, then success. When a result succeeded but
        // confirmCompleted is false, or no flag is set, no popup appears. actionAfterCompleted is
        // attached only on the completed path, so it never runs after a cancel or an error.
        if (results.IsCanceled)
        {
            this.ShowCommunicationConfirmation(CommunicationConfirmContents.Canceled);
            return;
        }
        if (results.IsAnyErrorOccured)
        {
            this.ShowCommunicationError(results);
            return;
        }
        if (results.IsSucceeded && confirmCompleted)
        {
            this.ShowCommunicationConfirmation(CommunicationConfirmContents.Completed, actionAfterCompleted);
            return;
        }
    }
    /// <summary>
    /// 通信中モーダルポップアップを表示する
    /// </summary>
    /// <param name="sequentialReadModel">繰り返し通信の場合に指定する繰り返し通信モデル</param>
    /// <param name="forRepetitionProcess">繰り返し処理の場合、true指定</param>
    private void ShowCommunicating(SequentialReadModel sequentialReadModel = null, bool forRepetitionProcess = false)
    {
        // Replaces the field each time, so CloseCommunicating closes only the most recent busy
        // popup.
        this.communicatingViewModel = new CommunicatingViewModel(sequentialReadModel);
        // Runs on every CloseRequested of this popup without checking the close reason.
        this.communicatingViewModel.CloseRequested += (s, e) =>
        {
            // One-shot calls use Cancel. A call with a model, such as the one from ReadDeviceLog,
            // or one flagged as a repetition uses CancelRepetitionProcess.
            if(sequentialReadModel == null && !forRepetitionProcess)
            {
                this.communicationService.Cancel(this.communicationCancelId);
            }
            else
            {
                this.communicationService.CancelRepetitionProcess(this.communicationCancelId);
            }
        };
        this.modalPopupService.ShowModalPopup(this, this.communicatingViewModel);
    }

    /// <summary>
    /// 通信中モーダルポップアップを閉じる
    /// </summary>
    private void CloseCommunicating()
    {
        // Does nothing when no busy popup has been shown yet.
        this.communicatingViewModel?.Close();
    }

    /// <summary>
    /// 通信エラー状態を通知するモーダルポップアップを表示する
    /// </summary>
    /// <param name="results">通信結果</param>
    private void ShowCommunicationError(CommunicationResults results)
    {
        var modalViewModel = new CommunicationErrorViewModel(results);
        this.modalPopupService.ShowModalPopup(this, modalViewModel);
    }

    /// <summary>
    /// 通信処理の完了を確認するモーダルポップアップを表示する
    /// </summary>
    /// <param name="confirmContent">CommunicationConfirmContents.Completed / CommunicationConfirmContents.Candeled のいずれかを指定</param>
    private void ShowCommunicationConfirmation(CommunicationConfirmContents confirmContent, Action actionAfterCompleted = null)
    {
        var modalViewModel = new CommunicationConfirmationViewModel(confirmContent);
        if(actionAfterCompleted != null)
        {
            // Fires when the confirmation closes by either button, not when it is shown.
            modalViewModel.CloseRequested += (s, e) => actionAfterCompleted();
        }
        this.modalPopupService.ShowModalPopup(this, modalViewModel);
    }

    /// <summary>
    /// 装置情報接続前の状態固定処理
    /// </summary>
    /// <param name="logType">ログ種を指定</param>
    /// <returns>true:成功, false:失敗</returns>
    private async Task<bool> PrepareForLogCapture(LogTypes logType)
    {
        // confirmCompleted is false, so success shows nothing, while a cancel or error still shows
        // its popup through ShowOnPostCommunication.
        var prepareForLogCapture = (await this.ShowCommunicatingWith(
                communicationMethodAsync: async (cancleId) => await this.communicationService.PrepareForLogCapture(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, logType, cancleId),
                sequentialReadModel: null,
                confirmCompleted: false,
                forRepetitionProcess: false
                ));
        return prepareForLogCapture.IsSucceeded;
    }

    /// <summary>
    /// 装置へのログ収集開始 or ログ収集停止 指示
    /// </summary>
    /// <param name="isStart">true:開始指示, false:停止指示</param>
    /// <param name="logType">ログ種を指定</param>
    /// <returns>true:成功, false:失敗</returns>
    private async Task<bool> StartOrStopLogCollectingOnMonitoringDevice(bool isStart, LogTypes logType)
    {
        CommunicationResults results;
        if (isStart)
        {
            results = await this.ShowCommunicatingWith(
                communicationMethodAsync: async (cancleId) => await this.communicationService.StartDeviceLog(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, logType, cancleId),
                sequentialReadModel: null,
                confirmCompleted: false,
                forRepetitionProcess: false
                );
        }
        else
        {
            // The stop request takes no log type, unlike the start request.
            results = await this.ShowCommunicatingWith(
                communicationMethodAsync: async (cancleId) => await this.communicationService.StopDeviceLog(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, cancleId),
                sequentialReadModel: null,
                confirmCompleted: false,
                forRepetitionProcess: false
                );
        }
        return results.IsSucceeded;
    }

    /// <summary>
    /// ログ収集の完了確認
    /// </summary>
    /// <param name="logType">ログ種を指定</param>
    /// <returns>true:終端ステータス確認, false:終端ステータス未確認</returns>
    private async Task<bool> WaitDeviceLogBufferFull(LogTypes logType)
    {
        // バッファフル表示用ViewModelを表示
        var modalViewModel = new MachineConditionDataCollectingViewModel(logType);
        // The collecting popup's close reason is mapped in
        // OnMachineConditionDataBufferFullCloseRequested: Cancel ends the repetition and Ignore
        // ends the wait.
        modalViewModel.CloseRequested += this.OnMachineConditionDataBufferFullCloseRequested;
        this.modalPopupService.ShowModalPopup(this, modalViewModel);

        // ログデータ収集完了チェック
        var deviceStatusResult = await this.communicationService.WaitLogBufferFull(this.MonitoringDevice.IpAddress, (byte)this.ModbusRtuSlave.SlaveAddress.Value, this.communicationCancelId);

        // ログデータ収集中の表示を閉じる
        modalViewModel.Close();

        // This wait bypasses ShowCommunicatingWith, so the canceled and error popups are raised
        // here, with cancel checked before error.
        if(deviceStatusResult.IsCanceled)
        {
            this.ShowCommunicationConfirmation(CommunicationConfirmContents.Canceled);
            return false;
        }
        if (deviceStatusResult.IsAnyErrorOccured)
        {
            this.ShowCommunicationError(deviceStatusResult);
            return false;
        }

        // 装置詳細ステータスがエラー終端の場合、モーダルを表示する
        if( deviceStatusResult.Option.Item2 is IDeviceStatus deviceStatus )
        {
            var deviceStatusErrorViewModel = new DeviceStatusErrorViewModel(deviceStatus);
            this.modalPopupService.ShowModalPopup(this, deviceStatusErrorViewModel);
            return false;
        }

        return true;
    }

    /// <summary>
    /// 装置のログ収集読み出し
    /// </summary>
    /// <param name="sequentialReadModel">ログ値格納インスタンスを指定する</param>
    /// <param name="logType">ログ種を指定</param>
    /// <returns>true:成功, false:失敗</returns>
    private async Task<bool> ReadDeviceLog(SequentialReadModel sequentialReadModel, LogTypes logType)
    {
        // ログデータ収集完了チェック ループをここで止める
        this.communicationService.FinishWaitLogProcess();

        // Passing the model makes the busy popup show remaining time and routes its cancel to
        // CancelRepetitionProcess.
        this.ShowCommunicating(sequentialReadModel);
        var results = await this.communicationService.ReadMachineConditionData(
            sequentialReadModel,
            this.MonitoringDevice.IpAddress,
            (byte)this.ModbusRtuSlave.SlaveAddress.Value,
            logType,
            this.communicationCancelId
        );
        // One read always runs first. Further reads run only while CanRepeatReadingDeviceLog
        // approves. For example, with TotalCount 10, the loop repeats until DoneCount reaches 10
        // or a read is refused.
        if (this.communicationService.CanRepeatReadingDeviceLog(results, sequentialReadModel))
        {
            while (sequentialReadModel.TotalCount > sequentialReadModel.DoneCount)
            {
                results = await this.communicationService.ReadMachineConditionData(
                    sequentialReadModel,
                    this.MonitoringDevice.IpAddress,
                    (byte)this.ModbusRtuSlave.SlaveAddress.Value,
                    logType,
                    this.communicationCancelId
                );
                if (!this.communicationService.CanRepeatReadingDeviceLog(results, sequentialReadModel))
                {
                    break;
                }
            }
        }
        this.CloseCommunicating();

        // Only the last read's results are checked.
        if (results.IsCanceled)
        {
            this.ShowCommunicationConfirmation(CommunicationConfirmContents.Canceled);
            return false;
        }
        if (results.IsAnyErrorOccured)
        {
            this.ShowCommunicationError(results);
            return false;
        }
        return true;
    }

    /// <summary>
    /// A null argument or any other reason, such as Ok, does nothing.
    /// </summary>
    private void OnMachineConditionDataBufferFullCloseRequested(object s, PopupWindowCloseEvnetArgs e)
    {
        if(e != null && e.CloseReason == CloseReasons.Cancel)
        {
            this.communicationService.CancelRepetitionProcess(this.communicationCancelId);
            return;
        }
        if(e?.CloseReason == CloseReasons.Ignore)
        {
            this.communicationService.FinishWaitLogProcess();
        }
    }
}
