/*
 * Code-behind for the logging data file precaution popup; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// <see cref="LoggingDataFilePrecautionViewModel"/>のビュー
    /// </summary>
    public partial class LoggingDataFilePrecautionView : UserControl
    {
        public LoggingDataFilePrecautionView()
        {
            InitializeComponent();
        }
    }
}
