/*
 * Draws one numeric series against time with ScottPlot inside a WPF control, along with optional
 * lower and upper alarm lines and a transparent placeholder that spans the view area. Callers set
 * the bound properties and then flip DataUpdateToggle. Only that flip runs OnChartDataChanged,
 * which clears the plot, redraws everything and rescales it. Axis moves are reported through
 * AxisLimitsChanged. SetAxisLimitsXWithoutEvent applies outside limits with that event switched
 * off, so charts kept in step do not echo each other. Mouse presses are ignored until both
 * TimeStamps and ItemsSource are set, and the wheel pans the X axis instead of zooming.
 */
using ScottPlot;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.Logging.Chart
{
    /// <summary>
    /// Interaction logic for FeaturesChart.xaml
    /// </summary>
    public partial class FeaturesChart : UserControl
    {
        /// <summary>
        /// The transparent color hides tick marks, the view-area placeholder and the empty-data
        /// span. The two negative colors mark the lower and upper alarm lines.
        /// </summary>
        private static readonly Color transparent = ColorTranslator.FromHtml("#00000000");
        private static readonly Color graphColor1_White = ColorTranslator.FromHtml("#AAE3E4E6");
        private static readonly Color graphGridLine_Gray = ColorTranslator.FromHtml("#FF505053");
        private static readonly Color graphBack_DarkGray = ColorTranslator.FromHtml("#FF262729");
        private static readonly Color frameGray = ColorTranslator.FromHtml("#FF949495");
        private static readonly Color negativeYellow = ColorTranslator.FromHtml("#FFFEEC34");
        private static readonly Color negativeRed = ColorTranslator.FromHtml("#FFFC3856");

        /// <summary>
        /// A default date at either end makes DrawTimeStampDummyData skip the placeholder. This
        /// property has no change callback, and neither has any other property here except
        /// DataUpdateToggle, so setting it alone does not redraw.
        /// </summary>
        public static readonly DependencyProperty FirstDateOfViewAreaProperty =
            DependencyProperty.Register(nameof(FirstDateOfViewArea), typeof(DateTime), typeof(FeaturesChart),
                new PropertyMetadata(default(DateTime)));
        public static readonly DependencyProperty LastDateOfViewAreaProperty =
            DependencyProperty.Register(nameof(LastDateOfViewArea), typeof(DateTime), typeof(FeaturesChart),
                new PropertyMetadata(default(DateTime)));
        /// <summary>
        /// Only the change matters, not the value: flipping it either way runs OnChartDataChanged,
        /// which is the sole redraw trigger.
        /// </summary>
        public static readonly DependencyProperty DataUpdateToggleProperty =
            DependencyProperty.Register(nameof(DataUpdateToggle), typeof(bool), typeof(FeaturesChart),
                new PropertyMetadata(false, OnChartDataChanged));
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(ICollection<double>), typeof(FeaturesChart));
        public static readonly DependencyProperty TimeStampsProperty =
            DependencyProperty.Register(nameof(TimeStamps), typeof(ICollection<DateTime>), typeof(FeaturesChart));
        public static readonly DependencyProperty LowerAlarmLevelProperty =
            DependencyProperty.Register(nameof(LowerAlarmLevel), typeof(double?), typeof(FeaturesChart));
        public static readonly DependencyProperty HigherAlarmLevelProperty =
            DependencyProperty.Register(nameof(HigherAlarmLevel), typeof(double?), typeof(FeaturesChart));


        /// <summary>
        /// Raised with the plot's full axis limits after the axes move, but only while the mouse is
        /// captured inside the control or both data collections are set.
        /// </summary>
        public event EventHandler<AxisLimits>? AxisLimitsChanged;

        public DateTime FirstDateOfViewArea
        {
            get => (DateTime)GetValue(FirstDateOfViewAreaProperty);
            set => SetValue(FirstDateOfViewAreaProperty, value);
        }
        public DateTime LastDateOfViewArea
        {
            get => (DateTime)GetValue(LastDateOfViewAreaProperty);
            set => SetValue(LastDateOfViewAreaProperty, value);
        }
        public bool DataUpdateToggle
        {
            get => (bool)GetValue(DataUpdateToggleProperty);
            set => SetValue(DataUpdateToggleProperty, value);
        }

        /// <summary>
        /// The plot is cleared and rebuilt before the full-quality render, so any user zoom or pan
        /// is replaced by DrawData's auto-scaled view when data is present.
        /// </summary>
        private static void OnChartDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FeaturesChart chart)
            {
                return;
            }
            chart.RedrawAll();
            chart.wpfPlot.Refresh(lowQuality: false);
        }
        public ICollection<double>? ItemsSource
        {
            get => (ICollection<double>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }
        public ICollection<DateTime>? TimeStamps
        {
            get => (ICollection<DateTime>)GetValue(TimeStampsProperty);
            set => SetValue(TimeStampsProperty, value);
        }

        public double? LowerAlarmLevel
        {
            get => (double?)GetValue(LowerAlarmLevelProperty);
            set => SetValue(LowerAlarmLevelProperty, value);
        }

        public double? HigherAlarmLevel
        {
            get => (double?)GetValue(HigherAlarmLevelProperty);
            set => SetValue(HigherAlarmLevelProperty, value);
        }

        public string ZoomToFitDataText { get; set; } = "Zoom to fit data";

        public FeaturesChart()
        {
            InitializeComponent();
            InitializeChart(wpfPlot);
            wpfPlot.Refresh(lowQuality: false);

            // Limits are forwarded only for mouse-driven changes or for a chart that holds data,
            // so axis moves on an empty chart are not pushed to listeners.
            wpfPlot.AxesChanged += (s, e) =>
            {
                if (IsMouseCaptureWithin || (TimeStamps != null && ItemsSource != null))
                {
                    AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
                }
            };
        }

        /// <summary>
        /// Only the X range is taken from the given limits, and Y stays as it is. The event is off
        /// during the render so this change does not raise AxisLimitsChanged again; charts that
        /// forward limits to each other would otherwise loop.
        /// </summary>
        internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
        {
            wpfPlot.Configuration.AxesChangedEventEnabled = false;
            wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
            wpfPlot.Render(lowQuality: false);
            wpfPlot.Configuration.AxesChangedEventEnabled = true;
        }

        /// <summary>
        /// Initial setting for the chart.
        /// </summary>
        private void InitializeChart(ScottPlot.WpfPlot plt)
        {
            // Wheel zoom is off so that WpfPlotPreviewMouseWheel can use the wheel to pan the X
            // axis.
            plt.Configuration.DoubleClickBenchmark = false;
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;

            // Replaces the default right-click menu with a new one-item menu built on each click.
            // Its zoom-to-fit item does nothing while either data collection is null.
            plt.RightClicked -= plt.DefaultRightClickEvent;
            plt.RightClicked += (s, e) =>
            {
                MenuItem zoomOutMenuItem = new()
                {
                    Header = ZoomToFitDataText
                };
                zoomOutMenuItem.Click += (s, e) =>
                {
                    if (TimeStamps == null || ItemsSource == null)
                        return;
                    plt.Plot.AxisAuto();
                    plt.Refresh(lowQuality: false);
                };

                ContextMenu cm = new ContextMenu();
                cm.Items.Add(zoomOutMenuItem);
                cm.IsOpen = true;
            };
            // Marking the preview press as handled while data is missing keeps left and right
            // presses from reaching the plot's own mouse-down handling.
            plt.PreviewMouseLeftButtonDown += MouseClickCancelIfNoData;
            plt.PreviewMouseRightButtonDown += MouseClickCancelIfNoData;

            plt.Plot.YAxis.Line(false);
            plt.Plot.YAxis2.Line(false);
            plt.Plot.YAxis.MajorGrid(enable: true, lineWidth: 0.1f);
            plt.Plot.YAxis.MinorGrid(enable: false);
            plt.Plot.YAxis.TickMarkDirection(false);
            plt.Plot.YAxis.TickMarkColor(transparent);
            // One decimal place with group separators; for example, 1234.56 shows as 1,234.6 under
            // an English culture.
            plt.Plot.YAxis.TickLabelFormat(d => d.ToString("N1") ?? "");
            plt.Plot.YAxis.TickLabelStyle(color: frameGray, fontName: "mairyo ui", fontSize: 20);
            // A fixed 80-pixel Y axis keeps the data area the same width whatever the label
            // lengths.
            plt.Plot.YAxis.Layout(padding: 0, minimumSize: 80, maximumSize: 80);
            plt.Plot.XAxis.Line(false);
            plt.Plot.XAxis2.Line(false);
            plt.Plot.XAxis.MajorGrid(enable: true, lineWidth: 0.1f);
            plt.Plot.XAxis.MinorGrid(enable: false);
            plt.Plot.XAxis.TickMarkDirection(false);
            plt.Plot.XAxis.TickMarkColor(transparent);
            plt.Plot.XAxis.TickLabelFormat("", true);
            plt.Plot.XAxis.Ticks(enable: false);

            plt.Plot.Style(transparent, graphBack_DarkGray, graphGridLine_Gray, axisLabel: graphColor1_White);
        }

        private void MouseClickCancelIfNoData(object sender, MouseButtonEventArgs e)
        {
            if (TimeStamps == null || ItemsSource == null)
            {
                e.Handled = true;
            }
        }

        private void RedrawAll(bool isSelectionUpdate = false)
        {
            // Clear comes first so each redraw starts empty. The placeholder is then added before
            // anything else, which makes it the first plottable that ScrollAxisX reads its bounds
            // from.
            wpfPlot.Plot.Clear();
            DrawTimeStampDummyData();
            DrawAlarmLevelLines();
            DrawData(isSelectionUpdate);
        }
        private void DrawTimeStampDummyData()
        {
            if (FirstDateOfViewArea == default || LastDateOfViewArea == default)
                return;
            // Two points at the ends of the view area, in OLE Automation dates (the same X units
            // as the data), with Y fixed at 0.
            double[] x = new double[] { FirstDateOfViewArea.ToOADate(), LastDateOfViewArea.ToOADate() };
            double[] y = new double[] { 0, 0 };

            // On the secondary Y axis its zero values do not stretch the primary Y range, while
            // its X span still counts when the plot autoscales.
            SignalPlotXY data = wpfPlot.Plot.AddSignalXY(x, y, transparent);
            data.YAxisIndex = 1; // Draw on secondary Y axis
        }
        private void DrawAlarmLevelLines()
        {
            // The lines are drawn only as a pair: if either level is null or NaN, neither line
            // appears.
            if (LowerAlarmLevel == null || HigherAlarmLevel == null ||
                double.IsNaN(LowerAlarmLevel.GetValueOrDefault()) || double.IsNaN(HigherAlarmLevel.GetValueOrDefault()))
            {
                // draw nothing on chart
                return;
            }
            DrawHorizontalLine(isLowerLevel: true, negativeYellow);
            DrawHorizontalLine(isLowerLevel: false, negativeRed);
        }
        private void DrawHorizontalLine(bool isLowerLevel, Color color)
        {
            var position = LowerAlarmLevel;
            if (!isLowerLevel)
                position = HigherAlarmLevel;
            if (position == null)
                return;

            HLine line = wpfPlot.Plot.AddHorizontalLine((double)position, color, 1f);
            line.PositionLabel = false;
        }
        private void DrawData(bool isSelectionUpdate = false)
        {
            if (TimeStamps is null || ItemsSource is null)
            {
                return;
            }
            // Empty or unequal-length collections count as no data, so nothing is plotted and the
            // axes are not rescaled. Values pair with timestamps by position, which is why the
            // counts must match.
            if (!TimeStamps.Any() || !ItemsSource.Any() || TimeStamps.Count != ItemsSource.Count)
            {
                if (LowerAlarmLevel is double && HigherAlarmLevel is double)
                {
                    wpfPlot.Plot.AddVerticalSpan(0, 0, color: transparent);
                }
                return;
            }

            // Timestamps become OLE Automation dates counted in days, so one hour is about 0.0417
            // on the X axis.
            double[] x = TimeStamps.Select(x => x.ToOADate()).ToArray();
            double[] y = ItemsSource.ToArray();

            SignalPlotXY data = wpfPlot.Plot.AddSignalXY(x, y, graphColor1_White);
            data.LineWidth = 2;
            data.MarkerSize = 8;

            // Rescales both axes to all plottables, so each data update discards any zoom or pan
            // the user had.
            wpfPlot.Plot.AxisAuto();
        }

        private void WpfPlotPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollAxisX(e.Delta);
            wpfPlot.Refresh(lowQuality: false);
            // Marking the wheel event as handled stops it from also scrolling enclosing
            // containers.
            e.Handled = true;
        }
        private void ScrollAxisX(int amount)
        {
            var items = ItemsSource;
            if (items == null || !items.Any())
                return;

            var limits = wpfPlot.Plot.GetAxisLimits();
            var xrange = limits.XMax - limits.XMin;

            var scrollPercentage = 0.05;
            // Each 120-unit notch shifts the range by 5% of its width, using integer division of
            // the delta. For example, limits 100 to 200 with a delta of +120 give scrollDelta 5
            // and a new range of 95 to 195. Wheeling up therefore moves toward earlier times.
            var scrollDelta = xrange * scrollPercentage * (amount / 120); // 120 units per scroll notch

            var x_min = limits.XMin - scrollDelta;
            var x_max = limits.XMax - scrollDelta;

            // Scrolling is refused once the new range would pass the first plottable's X limits by
            // 5% of the current width. After RedrawAll, that first plottable is the view-area
            // placeholder whenever both dates are set, so the bound is then the view area rather
            // than the data.
            if (wpfPlot.Plot.GetPlottables().Any())
            {
                var limitsOfData = wpfPlot.Plot.GetPlottables()
                    .FirstOrDefault()?.GetAxisLimits();

                if (limitsOfData != null && (x_min <= limitsOfData.Value.XMin - xrange * 0.05 || x_max >= limitsOfData.Value.XMax + xrange * 0.05))
                    return;
            }

            wpfPlot.Plot.SetAxisLimitsX(x_min, x_max);
        }
    }
}
