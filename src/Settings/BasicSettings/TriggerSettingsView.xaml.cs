/*
 * Code-behind for the trigger settings view. It keeps the horizontal ranges of its two charts in
 * step and passes a trigger-level drag on a protected source chart on to the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DDTool.Infrastructure.Utilities;
using DDTool.Domain.MonitoringDevice;
using DDTool.Application.Project;
using DDTool.UI.Communication;
using DDTool.Domain.Communication;
using DDTool.UI.Common.PopupWindow;
using DDTool.UI.Settings.BasicSettings.ModalPopup;
using ScottPlot;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// TriggerSettingsView.xaml の相互作用ロジック
    /// </summary>

    public partial class TriggerSettingsView : System.Windows.Controls.UserControl
    {
        public TriggerSettingsView()
        {
            this.InitializeComponent();
            // refresh waveform chart when axis limits changed
            this.triggerSourceChart.AxisLimitsChanged += OnAxisLimitsChanged;
            this.triggerSourceChart.TriggerLevelDraggedOnProtected += OnTriggerLevelDraggedOnProtected;
            this.forConfirmationChart.AxisLimitsChanged += OnAxisLimitsChanged;
        }

        /// <summary>
        /// Shared by both charts: whichever chart raised the change, the other one receives the new
        /// X limits. A null sender is ignored.
        /// </summary>
        private void OnAxisLimitsChanged(object sender, AxisLimits e)
        {
            if (sender == null)
            {
                return;
            }

            // 横軸範囲の変更はイベントを抑止せず、各グラフの横軸範囲を同期させる（グラフ表示用トリガ）。
            // 設定者の意図しない誤ったトリガのセットが起きないよう、横軸範囲の変更による縦軸の設定（スケール）変更は抑止する。
            if (sender != this.triggerSourceChart)
            {
                this.triggerSourceChart.SetAxisLimitsXWithoutEvent(e);
            }
            if (sender != this.forConfirmationChart)
            {
                this.forConfirmationChart.SetAxisLimitsXWithoutEvent(e);
            }
        }

        /// <summary>
        /// Forwards only when the DataContext is a TriggerSettingsViewModel; with any other context
        /// the drag is ignored.
        /// </summary>
        private void OnTriggerLevelDraggedOnProtected(object sender, EventArgs e)
        {

            TriggerSettingsViewModel tvm;
            if ((tvm = base.DataContext as TriggerSettingsViewModel) != null)
            {
                tvm.OnTriggerLevelDraggedOnProtected();
            }
        }
    }
}
