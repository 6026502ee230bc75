/*
 * Code-behind for the communication error popup view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// CommunicationErrorView.xaml の相互作用ロジック
    /// </summary>
    public partial class CommunicationErrorView : UserControl
    {
        public CommunicationErrorView()
        {
            InitializeComponent();
        }
    }
}
