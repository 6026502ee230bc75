/*
 * Code-behind for the logging interval precaution popup; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Logging.ModalPopup
{
    /// <summary>
    /// <see cref="LoggingIntervalPrecautionViewModel"/>のビュー
    /// </summary>
    public partial class LoggingIntervalPrecautionView : UserControl
    {
        public LoggingIntervalPrecautionView()
        {
            InitializeComponent();
        }
    }
}
