/*
 * Code-behind for a UserControl whose constructor only calls InitializeComponent to load its XAML
 * layout, with no other logic.
 */
using System.Windows.Controls;                          // UserControl

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// K7TMデータ読取り画面を表示する処理
    /// </summary>
    public partial class K7tmReadLogDataView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public K7tmReadLogDataView()
        {
            InitializeComponent();
        }
    }
}
