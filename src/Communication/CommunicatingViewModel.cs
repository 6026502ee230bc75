/*
 * View model for the busy popup shown while a device operation runs. When given a
 * SequentialReadModel, it starts a one-second DispatcherTimer that re-raises change notifications
 * so the remaining-time text refreshes. Without a model no timer exists. Close, cancel and
 * finalization each stop the timer. Cancel closes with the Cancel reason, and Close closes without
 * a reason argument.
 */
using DDTool.Domain.Communication;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;
using System;
using System.Windows.Threading;

namespace DDTool.UI.Communication
{
    internal class CommunicatingViewModel : PopupViewModelBase
    {
        /// <summary>
        /// Null unless a SequentialReadModel was passed, which is why every Stop call is
        /// null-conditional.
        /// </summary>
        private DispatcherTimer propertyChangeCheckTimer;
        private DelegateCommand cancelCommand;

        public SequentialReadModel SequentialReadModel { get; }
        /// <summary>
        /// Shows the remaining-time line.
        /// </summary>
        public bool HasSequentialReadModel => SequentialReadModel != null;
        /// <summary>
        /// Null when there is no model; for example, 1 h 2 min 5 s renders as 01:02:05.
        /// </summary>
        public string RemainingTimeText => SequentialReadModel?.RemainingTime.ToString(@"hh\:mm\:ss");
        public DelegateCommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(() => OnCancelClicked(), () => true);
                }
                return cancelCommand;
            }
        }

        internal CommunicatingViewModel(SequentialReadModel model = null)
        {
            if (model != null)
            {
                SequentialReadModel = model;
                this.propertyChangeCheckTimer = new DispatcherTimer();
                this.propertyChangeCheckTimer.Interval = new TimeSpan(0, 0, 1);
                // Passes a null property name, which WPF bindings read as "all properties
                // changed", so each tick re-reads RemainingTimeText.
                this.propertyChangeCheckTimer.Tick += (s, e) => RaisePropertyChanged(null);
                this.propertyChangeCheckTimer.Start();
            }
        }

        ~CommunicatingViewModel()
        {
            this.propertyChangeCheckTimer?.Stop();
        }

        internal void Close()
        {
            this.propertyChangeCheckTimer?.Stop();
            this.RaiseCloseRequest();
        }

        private void OnCancelClicked()
        {
            this.propertyChangeCheckTimer?.Stop();
            this.RaiseCloseRequest(CloseReasons.Cancel);
        }
    }
}
