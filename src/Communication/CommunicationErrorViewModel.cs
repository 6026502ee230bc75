/*
 * Backs a one-button error popup that shows which kind of communication failure occurred. Its Ok
 * command is built on first read and can always execute, and it closes the popup with the Ok
 * reason. CommunicationViewModel creates it whenever a result reports an error.
 */
using DDTool.Domain.Communication;
using DDTool.UI.Common.Binding;
using DDTool.UI.Common.PopupWindow;

namespace DDTool.UI.Communication
{
    internal class CommunicationErrorViewModel : PopupViewModelBase
    {
        private DelegateCommand okCommand;

        #region [ Properties ]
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

        /// <summary>
        /// Copies only the two flags, so the results object is not kept. When both flags are false,
        /// both properties are false.
        /// </summary>
        internal CommunicationErrorViewModel(CommunicationResults results)
        {
            this.IsTimeout = results.IsTimeout;
            this.IsInvalidResponse = results.IsInvalidResponse;
        }

        private void OnOkClicked()
        {
            this.RaiseCloseRequest(CloseReasons.Ok);
        }
    }
}
