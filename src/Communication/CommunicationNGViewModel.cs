/*
 * Backs a one-button popup that carries a CommunicationConfirmContents value alongside timeout and
 * invalid-response flags. Its Ok command is built on first read, can always execute, and closes
 * the popup with the Ok reason.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication;

internal class CommunicationNGViewModel : PopupViewModelBase
{
    private DelegateCommand okCommand;

    #region [ Properties ]
    public CommunicationConfirmContents ConfirmContent { get; }
    public bool IsTimeout { get; }
    public bool IsInvalidResponse { get; }
    public DelegateCommand OkCommand
    {
        get
        {
            if (okCommand == null)
            {
                okCommand = new DelegateCommand(() => OnOkClicked(), () => true);
            }
            return okCommand;
        }
    }
    #endregion [ Properties ]

    internal CommunicationNGViewModel(CommunicationConfirmContents confirmContent)
    {
        this.ConfirmContent = confirmContent;
    }

    private void OnOkClicked()
    {
        this.RaiseCloseRequest(CloseReasons.Ok);
    }
}
