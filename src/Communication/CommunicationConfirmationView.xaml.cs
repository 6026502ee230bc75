/*
 * Code-behind for the communication confirmation popup view; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// CommunicationConfirmationView.xaml の相互作用ロジック
    /// </summary>
    public partial class CommunicationConfirmationView : UserControl
    {
        public CommunicationConfirmationView()
        {
            InitializeComponent();
        }
    }
}
