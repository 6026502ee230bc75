/*
 * Code-behind for a UserControl whose constructor only loads its XAML layout through
 * InitializeComponent, with no logic of its own.
 */
using System.Windows.Controls;                          // UserControl

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// 異常条件追加画面を表示する処理
    /// </summary>
    public partial class AbnormalConditionAddView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AbnormalConditionAddView()
        {
            InitializeComponent();
        }
    }
}
