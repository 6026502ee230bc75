/*
 * Backs the open-communication settings popup: it holds the device model shown in the dialog and
 * offers a single OK command that asks the hosting popup to close. The model defaults to EMX30
 * when the caller passes none. The command is built lazily on first binding and is always enabled.
 */
using DDTool.Domain.MonitoringDevice;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Settings.BasicSettings.ModalPopup
{
    internal class OpenCommunicationSettingsViewModel : PopupViewModelBase
    {
        private Models currentModel;
        private DelegateCommand okCommand;

        public OpenCommunicationSettingsViewModel(Models currentModel = Models.EMX30)
        {
            CurrentModel = currentModel;
        }

        #region Properties
        public Models CurrentModel
        {
            get => currentModel;
            set
            {
                SetProperty(ref currentModel, value);
                RaisePropertyChanged(nameof(CurrentModel));
            }
        }
        #endregion

        #region Commands
        public DelegateCommand OkCommand
        {
            get
            {
                // Built once on first access, so every binding shares the same command instance.
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(() => { OnOkClicked(); },
                                                    () => true);
                }

                return okCommand;
            }
        }
        #endregion

        #region Implementation

        private void OnOkClicked()
        {
            RaiseCloseRequest(CloseReasons.Ok);
        }

        #endregion
    }
}
