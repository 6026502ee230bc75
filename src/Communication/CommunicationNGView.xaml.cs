/*
 * Code-behind for the communication NG popup view; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Communication
{
    /// <summary>
    /// CommunicationNGView.xaml の相互作用ロジック
    /// </summary>
    public partial class CommunicationNGView : UserControl
    {
        public CommunicationNGView()
        {
            InitializeComponent();
        }
    }
}
