/*
 * Code-behind for the memory-usage alert popup; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace DDTool.UI.Logging
{
    /// <summary>
    /// <see cref="MemoryUsageAlartViewModel"/>のビュー
    /// </summary>
    public partial class MemoryUsageAlartView : UserControl
    {
        public MemoryUsageAlartView()
        {
            InitializeComponent();
        }
    }
}
