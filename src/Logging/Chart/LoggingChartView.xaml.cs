/*
 * Keeps the X ranges of the two feature charts and the status chart in step: when one reports new
 * axis limits, the other two get the same X range.
 */
using ScottPlot;
using ScottPlot.Plottable;
using System.Windows;
using System.Windows.Controls;
namespace DDTool.UI.Logging.Chart
{
    public partial class LoggingChartView : UserControl
    {
        public LoggingChartView()
        {
            InitializeComponent();

            featuresChart1.AxisLimitsChanged += OnAxisLimitsChanged;
            featuresChart2.AxisLimitsChanged += OnAxisLimitsChanged;
            statusChart.AxisLimitsChanged += OnAxisLimitsChanged;
        }

        /// <summary>
        /// The sender is skipped because its axes already hold these limits.
        /// </summary>
        private void OnAxisLimitsChanged(object? sender, AxisLimits e)
        {
            if (sender == null)
            {
                return;
            }
            if (sender != featuresChart1)
            {
                featuresChart1.SetAxisLimitsXWithoutEvent(e);
            }
            if (sender != featuresChart2)
            {
                featuresChart2.SetAxisLimitsXWithoutEvent(e);
            }
            if (sender != statusChart)
            {
                statusChart.SetAxisLimitsXWithoutEvent(e);
            }
        }
    }
}
