/*
 * Backs a confirmation popup shown before settings change, offering OK and Cancel commands that
 * each ask the hosting popup to close with the matching reason. The caller supplies the settings
 * page at construction. ModelDevice is a settable property that stays at its default until
 * assigned. Both commands are created lazily on first access and can always execute.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class SettingsChangeConfirmationViewModel : PopupViewModelBase
    {
        private DelegateCommand cancelCommand;
        private DelegateCommand okCommand;
        public BasicSettingsPages SettingsPage { get; set; }
        public Models ModelDevice { get; set; }

        public DelegateCommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(() => { OnCancelClicked(); },
                                                        () => true);
                }

                return cancelCommand;
            }
        }

        public DelegateCommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(() => { OnOkClicked(); },
                                                    () => true);
                }

                return okCommand;
            }
        }

        internal SettingsChangeConfirmationViewModel(BasicSettingsPages settingsPage)
        {
            SettingsPage = settingsPage;
        }
        #region Implementation
        /// <summary>
        /// Cancel and OK differ only in the CloseReasons value passed with the close request.
        /// </summary>
        private void OnCancelClicked() {
            RaiseCloseRequest(CloseReasons.Cancel);        
        }
        private void OnOkClicked() {
            RaiseCloseRequest(CloseReasons.Ok);
        }

        #endregion
    }
}
