/*
 * Code-behind for a UserControl whose only work is loading its XAML-defined layout by calling
 * InitializeComponent in the constructor.
 */
using System.Windows.Controls;                          // UserControl

namespace DDTool.UI.Home.List.ModalPopup
{
    /// <summary>
    /// 異常条件名前変更画面を表示する処理
    /// </summary>
    public partial class AbnormalConditionRenameView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AbnormalConditionRenameView()
        {
            InitializeComponent();
        }
    }
}
