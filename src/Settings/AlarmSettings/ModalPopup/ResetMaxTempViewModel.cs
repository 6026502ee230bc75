/*
 * Confirmation popup whose OK and Cancel commands only close it with the matching reason.
 * ThresholdAlarmSettingsViewModel.OnConfirmationClosed reads that reason and starts the
 * maximum-temperature reset unless it is Cancel.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Settings.AlarmSettings.ModalPopup;

internal class ResetMaxTempViewModel : PopupViewModelBase
{
	private DelegateCommand cancelCommand;

	private DelegateCommand okCommand;

	public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(delegate
	{
		OnCancelClicked();
	}, () => true));

	public DelegateCommand OkCommand => okCommand ?? (okCommand = new DelegateCommand(delegate
	{
		OnOkClicked();
	}, () => true));

	private void OnCancelClicked()
	{
		RaiseCloseRequest(CloseReasons.Cancel);
	}

	private void OnOkClicked()
	{
		RaiseCloseRequest(CloseReasons.Ok);
	}
}
