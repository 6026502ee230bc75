/*
 * Backs a two-button confirmation popup that carries a CommunicationConfirmContents value.
 * CommunicationViewModel shows it with Completed or Canceled. Both commands are built on first
 * read, reused afterwards, and can always execute. No closes the popup with the Cancel reason and
 * Ok closes it with the Ok reason. A handler attached by CommunicationViewModel runs on any close
 * request, whichever button was used.
 */
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication;

internal class CommunicationConfirmationViewModel : PopupViewModelBase
{
    private DelegateCommand noCommand;
    private DelegateCommand okCommand;

    #region [ Properties ]
    public CommunicationConfirmContents ConfirmContent { get; }

    public DelegateCommand NoCommand
    {
        get
        {
            if (noCommand == null)
            {
                noCommand = new DelegateCommand(() => OnNoClicked(), () => true);
            }
            return noCommand;
        }
    }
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
    #endregion

    internal CommunicationConfirmationViewModel(CommunicationConfirmContents confirmContent)
    {
        this.ConfirmContent = confirmContent;
    }

    private void OnNoClicked()
    {
        this.RaiseCloseRequest(CloseReasons.Cancel);
    }

    private void OnOkClicked()
    {
        this.RaiseCloseRequest(CloseReasons.Ok);
    }
}
