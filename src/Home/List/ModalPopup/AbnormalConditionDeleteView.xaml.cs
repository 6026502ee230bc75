/*
 * Code-behind for a UserControl that only loads its XAML layout in the constructor through
 * InitializeComponent and adds no logic.
 */
using System.Windows.Controls;                          // UserControl

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// 異常条件削除画面を表示する処理
    /// </summary>
    public partial class AbnormalConditionDeleteView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AbnormalConditionDeleteView()
        {
            InitializeComponent();
        }
    }
}
