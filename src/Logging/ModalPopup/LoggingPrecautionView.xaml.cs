/*
 * Code-behind for the logging precaution popup; the constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// <see cref="LoggingPrecautionViewModel"/>のビュー
    /// </summary>
    public partial class LoggingPrecautionView : UserControl
    {
        public LoggingPrecautionView()
        {
            InitializeComponent();
        }
    }
}
