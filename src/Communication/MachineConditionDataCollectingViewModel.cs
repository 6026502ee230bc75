/*
 * Popup view model shown while machine condition data is collected. Each way of closing gives a
 * different result: the finish-and-read command closes with Ignore, the cancel command closes with
 * Cancel, and Close closes with no reason. IsForTriggerData lets the view tell trigger-log
 * collection apart from other log types.
 */
using DDTool.Domain.MonitoringDevice.K7DD;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class MachineConditionDataCollectingViewModel : PopupViewModelBase
    {
        private DelegateCommand finishAndReadCommand;
        private DelegateCommand cancelCommand;

        public bool IsForTriggerData { get; }
        public DelegateCommand FinishAndReadCommand => finishAndReadCommand ??= new DelegateCommand(() => OnFinishAndReadClicked(), () => true);
        /// <summary>
        /// Both commands are created on first use and are always executable.
        /// </summary>
        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() => OnCancelClicked(), () => true);

        internal MachineConditionDataCollectingViewModel(LogTypes logType)
        {
            // True only for LogTypes.TriggerLog and false for every other log type.
            IsForTriggerData = (logType == LogTypes.TriggerLog);
        }

        /// <summary>
        /// Closes without a reason, so subscribers receive null arguments and can tell this apart
        /// from either button.
        /// </summary>
        internal void Close() => RaiseCloseRequest();

        private void OnFinishAndReadClicked()
        {
            // Finishing and reading is reported as Ignore, not as Ok.
            RaiseCloseRequest(CloseReasons.Ignore);
        }

        private void OnCancelClicked()
        {
            RaiseCloseRequest(CloseReasons.Cancel);
        }
    }
}
