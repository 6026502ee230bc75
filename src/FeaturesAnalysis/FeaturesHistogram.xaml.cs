/*
 * Draws a histogram of ItemsSource as gray bars, overlays HighlightItemsSource as translucent
 * white bars on the same bins, and marks LowerAlarmLevel and HigherAlarmLevel with yellow and red
 * vertical lines. Each change to either list or to an alarm level runs RedrawAll. RedrawAll
 * removes what the control added before, then calls DrawData, DrawMouseLine, DrawAlarmLevelLines
 * and SetAxisLimits in that order, and the change handler then refreshes the plot. DrawData fills
 * the shared range, bin-width and bar-height fields that SetAxisLimits and the mouse handlers read
 * later. When IsMouseLineVisible is true at redraw time, a blue line follows the pointer and its x
 * value is published through ToolTipText.
 */
using ScottPlot;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDTool.UI.FeaturesAnalysis
{
    /// <summary>
    /// Histogram
    /// </summary>
    public partial class FeaturesHistogram : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Histogram の 
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Pointer-following line, created only by DrawMouseLine. It stays null until a redraw runs
        /// with IsMouseLineVisible true, and the mouse handlers do nothing while it is null.
        /// </summary>
        private ScottPlot.Plottable.VLine mouseLine;
        /// <summary>
        /// Read only at redraw and on mouse move, and setting it neither notifies nor redraws.
        /// Turning it on adds the line only at the next redraw. Turning it off stops the line
        /// following the pointer at once, but MouseEnter still shows an existing line.
        /// </summary>
        public bool IsMouseLineVisible { get; set; } = false;

        /// <summary>
        /// Colours are ARGB. Alpha 0 lets the control's own background show around the data area.
        /// </summary>
        private static readonly System.Drawing.Color transparent = System.Drawing.Color.FromArgb(0, 0, 0, 0);
        /// <summary>
        /// Alpha 187 keeps the highlight bars see-through, so the gray bars drawn under them stay
        /// visible where the two overlap.
        /// </summary>
        private static readonly System.Drawing.Color graphColor1_White = System.Drawing.Color.FromArgb(187, 227, 228, 230);
        private static readonly System.Drawing.Color graphColor2_Gray = System.Drawing.Color.FromArgb(170, 167, 171, 178);
        private static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.Color.FromArgb(255, 38, 39, 41);
        private static readonly System.Drawing.Color negativeYellow = System.Drawing.Color.FromArgb(255, 254, 236, 052);
        private static readonly System.Drawing.Color negativeRed = System.Drawing.Color.FromArgb(255, 252, 056, 086);
        private static readonly System.Drawing.Color selectedBlue = System.Drawing.Color.FromArgb(255, 115, 185, 252);

        /// <summary>
        /// Minimum and maximum of ItemsSource (1) and HighlightItemsSource (2), all set in
        /// DrawData. xMin/xMax hold their combined range, accuracy the bin width, and
        /// prob1Max/prob2Max the tallest bar of each histogram.
        /// </summary>
        private double min1;
        private double max1;
        private double min2;
        private double max2;
        private double xMin;
        private double xMax;
        private double accuracy;
        private double prob1Max;
        private double prob2Max;

        /// <summary>
        /// Everything this control has added to the plot, so RedrawAll can take exactly these back
        /// off.
        /// </summary>
        private readonly List<ScottPlot.Plottable.IPlottable> plottables = new List<ScottPlot.Plottable.IPlottable>();
        /// <summary>
        /// Number of bins across the combined data range. DrawData and SetAxisLimits both derive
        /// bin width and margins from it.
        /// </summary>
        private readonly int stepCount = 20;

        private string toolTipText = string.Empty;
        /// <summary>
        /// ToolTip の文字列
        /// </summary>
        public string ToolTipText
        {
            get { return this.toolTipText; }
            set
            {
                this.toolTipText = value;
                // Raised on every set, even when the text is unchanged, so the bound tooltip
                // updates on each mouse move.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipText)));
            }
        }


        #region Dependency Property

        /// <summary>
        /// 小数点以下桁数
        /// </summary>
        public int DecimalPlace
        {
            // Used for the all-zero bin width in DrawData and for the tooltip format. No change
            // callback is registered, so changing it does not redraw.
            get { return (int)GetValue(DecimalPlaceProperty); }
            set { SetValue(DecimalPlaceProperty, value); }
        }
        /// <summary>
        /// 小数点以下桁数
        /// </summary>
        public static readonly DependencyProperty DecimalPlaceProperty =
            DependencyProperty.Register("DecimalPlace", typeof(int), typeof(FeaturesHistogram), new PropertyMetadata(0));



        /// <summary>
        /// Setting it runs the same callback as ItemsSource, so both lists are redrawn together.
        /// Nothing is drawn from it while ItemsSource is null.
        /// </summary>
        public List<double> HighlightItemsSource
        {
            get { return (List<double>)GetValue(HighlightItemsSourceProperty); }
            set { SetValue(HighlightItemsSourceProperty, value); }
        }
        /// <summary>
        /// ハイライト表示
        /// </summary>
        public static readonly DependencyProperty HighlightItemsSourceProperty =
            DependencyProperty.Register("HighlightItemsSource", typeof(List<double>), typeof(FeaturesHistogram), new PropertyMetadata(null, OnItemsSourceChanged));



        /// <summary>
        /// Collection items.
        /// </summary>
        public List<double> ItemsSource
        {
            get { return (List<double>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Collection items.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(List<double>), typeof(FeaturesHistogram), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Handles changes to both lists. A null ItemsSource leaves the chart as it is, and an
        /// empty one clears every plottable from the plot. Otherwise both histograms are redrawn
        /// from the current values.
        /// </summary>
        private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!((obj is FeaturesHistogram histogram) && histogram.ItemsSource != null)) { return; }

            if (!histogram.ItemsSource.Any())
            {
                histogram.wpfPlot.Plot.Clear();
            }
            else
            {
                histogram.RedrawAll(histogram.ItemsSource);
                
            }

            // The steps above change only the plot model, and this renders the result on screen.
            histogram.wpfPlot.Refresh(false);
        }



        /// <summary>
        /// NaN by default, which DrawAlarmLevelLines treats as unset. Both levels must be numbers
        /// before either line is drawn.
        /// </summary>
        public double LowerAlarmLevel
        {
            get { return (double)GetValue(LowerAlarmLevelProperty); }
            set { SetValue(LowerAlarmLevelProperty, value); }
        }
        public static readonly DependencyProperty LowerAlarmLevelProperty =
            DependencyProperty.Register("LowerAlarmLevel", typeof(double), typeof(FeaturesHistogram), new PropertyMetadata(double.NaN, OnLowerAlarmLevelChanged));

        /// <summary>
        /// Redraws only when there is data. A level set while ItemsSource is null or empty is
        /// picked up at the next list change.
        /// </summary>
        private static void OnLowerAlarmLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!((obj is FeaturesHistogram histogram) && histogram.ItemsSource != null) || histogram.ItemsSource.Count == 0) { return; }

            histogram.RedrawAll(histogram.ItemsSource);
            histogram.wpfPlot.Refresh(false);
        }



        public double HigherAlarmLevel
        {
            get { return (double)GetValue(HigherAlarmLevelProperty); }
            set { SetValue(HigherAlarmLevelProperty, value); }
        }
        public static readonly DependencyProperty HigherAlarmLevelProperty =
            DependencyProperty.Register("HigherAlarmLevel", typeof(double), typeof(FeaturesHistogram), new PropertyMetadata(double.NaN, OnHigherAlarmLevelPropertyChanged));

        /// <summary>
        /// Same rule as OnLowerAlarmLevelChanged: there is no redraw without data.
        /// </summary>
        private static void OnHigherAlarmLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (!((obj is FeaturesHistogram histogram) && histogram.ItemsSource != null) || histogram.ItemsSource.Count == 0) { return; }


            histogram.RedrawAll(histogram.ItemsSource);
            histogram.wpfPlot.Refresh(false);
        }

        #endregion Dependency Property

        public FeaturesHistogram()
        {
            // Must run first, because it creates wpfPlot from the XAML, and InitializeChart
            // configures that control.
            this.InitializeComponent();
            this.InitializeChart(this.wpfPlot);
            this.wpfPlot.Refresh(false);
        }
        /// <summary>
        /// Turns off the plot's built-in mouse zoom, pan, benchmark and context menu, so the view
        /// stays at the limits SetAxisLimits sets. It also removes all grid lines.
        /// </summary>
        private void InitializeChart(WpfPlot plt)
        {
            //  ダブルクリックでのベンチマーク表示
            plt.Configuration.DoubleClickBenchmark = false;
            //  ホイールクリックでのズーム
            plt.Configuration.MiddleClickDragZoom = false;
            plt.Configuration.ScrollWheelZoom = false;
            //  ドラッグで表示を移動
            plt.Configuration.Pan = false;
            //  右クリックドラッグでのズーム
            plt.Configuration.RightClickDragZoom = false;
            //  右クリックでのコンテキストメニューを表示しない
            plt.RightClicked -= plt.DefaultRightClickEvent;

            //  Major Grids.

            //  Y軸の目盛り線
            plt.Plot.YAxis.MajorGrid(false);
            //  X軸の目盛り線
            plt.Plot.XAxis.MajorGrid(false);

            //  Minor Grids.

            plt.Plot.YAxis.MinorGrid(false);
            plt.Plot.XAxis.MinorGrid(false);

            //  Background.

            plt.Plot.Frameless(true);

            // Figure background transparent, data area dark gray.
            plt.Plot.Style(transparent, graphBack_DarkGray);
        }

        /// <summary>
        /// Only plottables this control added are removed, so the plot keeps its style; the mouse
        /// line is re-added on every redraw and tracked in the list like the others.
        /// </summary>
        private void RedrawAll(List<double> itemsSource)
        {
            foreach (var plottable in this.plottables)
            {
                this.wpfPlot.Plot.Remove(plottable);
            }
            this.plottables.Clear();

            // Order matters: SetAxisLimits reads the ranges and bar heights that DrawData has just
            // stored.
            this.DrawData();
            this.DrawMouseLine();
            this.DrawAlarmLevelLines();
            this.SetAxisLimits();
        }

        private void DrawData()
        {
            // Without data, no bars are added and the range fields keep their previous values.
            if (this.ItemsSource == null || !this.ItemsSource.Any())
            {
                return;
            }

            if (this.ItemsSource.Any()) { this.min1 = this.ItemsSource.Min(); this.max1 = this.ItemsSource.Max(); }
            // Without highlight data its range is the main one and its height 0, so no value left
            // from an earlier draw widens the axes.
            this.min2 = this.min1; this.max2 = this.max1; this.prob2Max = 0;
            if (this.HighlightItemsSource?.Any() == true) { this.min2 = this.HighlightItemsSource.Min(); this.max2 = this.HighlightItemsSource.Max(); }

            // Combined range of both lists. For example, data 1..5 with highlight 2..7 gives 1..7.
            this.xMin = this.min1 < this.min2 ? this.min1 : this.min2;
            this.xMax = this.max1 > this.max2 ? this.max1 : this.max2;

            // Bin width is a twentieth of the combined range, e.g. range 0..10 gives 0.5. When all
            // values are equal it falls back to a twentieth of that value's size, so 4.0 or -4.0
            // gives 0.2.
            this.accuracy = (this.xMax - this.xMin == 0) ? Math.Abs(this.xMin) / this.stepCount : (this.xMax - this.xMin) / this.stepCount;
            // All four bounds are zero exactly when every value is 0. That is the one case where
            // the fallback above gives a bin width of 0, so the width becomes a third of one
            // display step instead, e.g. DecimalPlace 2 gives 0.01 / 3 ≈ 0.0033.
            if (this.min1 == 0 && this.max1 == 0 && this.min2 == 0 && this.max2 == 0)
            {
                this.accuracy = Math.Pow(10, -1 * this.DecimalPlace) / 3;
            }


            // The histogram range is widened by half a bin on each side so xMin and xMax fall at
            // bin centres. For data 1..5 the width is 0.2 and the range is 0.9..5.1, giving 21
            // bins centred on 1.0, 1.2, …, 5.0.
            var xMinPosition = this.xMin - this.accuracy * 0.5;
            var xMaxPosition = this.xMax + this.accuracy * 0.5;
            // A single-valued data set is spread ten and a half bins to each side so the lone bar
            // is centred on it and not drawn edge to edge.
            if (this.xMin == this.xMax)
            {
                xMinPosition = this.xMin - this.accuracy * (this.stepCount / 2 + 0.5);
                xMaxPosition = this.xMax + this.accuracy * (this.stepCount / 2 + 0.5);
            }

            #region Draw Actual Measurement Values.

            if (this.ItemsSource.Any())
            {
                (var counts, var binEdges) = ScottPlot.Statistics.Common.Histogram(this.ItemsSource.ToArray(), xMinPosition, xMaxPosition, this.accuracy, true);

                // The last bin edge is dropped and the others moved by half a bin, so each bar is
                // centred on its bin, one position per count in counts, as AddBar expects.
                double[] positions = binEdges.Take(binEdges.Length - 1).Select(x => x + this.accuracy * 0.5).ToArray();

                var plot = this.wpfPlot.Plot.AddBar(counts, positions);
                // Bars are exactly one bin wide, so neighbouring bars touch with no gap.
                plot.BarWidth = this.accuracy;

                plot.FillColor = graphColor2_Gray;
                plot.BorderLineWidth = 0;

                this.plottables.Add(plot);

                // counts holds the bar heights, so this is the tallest bar, and SetAxisLimits uses it
                // as the y-axis top.
                this.prob1Max = counts.Max();
            }

            #endregion Draw Actual Measurement Values.

            #region Highlight Data.

            // Uses the same range and width as the main histogram, so highlight bars sit exactly
            // over the gray ones.
            if (this.HighlightItemsSource?.Any() == true)
            {
                (var counts, var binEdges) = ScottPlot.Statistics.Common.Histogram(this.HighlightItemsSource.ToArray(), xMinPosition, xMaxPosition, this.accuracy, true);

                double[] positions = binEdges.Take(binEdges.Length - 1).Select(x => x + this.accuracy * 0.5).ToArray();

                var plot = this.wpfPlot.Plot.AddBar(counts, positions);
                plot.BarWidth = this.accuracy;

                plot.FillColor = graphColor1_White;
                plot.BorderLineWidth = 0;

                this.plottables.Add(plot);

                // Stays 0 when there is no highlight data, as reset above.
                this.prob2Max = counts.Max();
            }

            #endregion Highlight Data.
        }

        private void DrawMouseLine()
        {
            if (this.IsMouseLineVisible)
            {
                // Created at x 0 and hidden. MouseEnter shows it and wpfPlot_MouseMove moves it.
                this.mouseLine = this.wpfPlot.Plot.AddVerticalLine(0, selectedBlue, 1, ScottPlot.LineStyle.Solid);
                this.mouseLine.IsVisible = false;
                this.plottables.Add(this.mouseLine);
            }
        }

        private void DrawAlarmLevelLines()
        {
            // If either level is unset (NaN), both lines are skipped.
            if (double.IsNaN(this.LowerAlarmLevel) || double.IsNaN(this.HigherAlarmLevel))
            {
                return;
            }

            this.DrawHorizontalLine(true, negativeYellow);
            this.DrawHorizontalLine(false, negativeRed);
        }

        /// <summary>
        /// Adds a vertical line at x equal to the chosen level, because the levels are values on
        /// the data axis. isLowerLevel picks LowerAlarmLevel; otherwise HigherAlarmLevel is used.
        /// </summary>
        private void DrawHorizontalLine(bool isLowerLevel, System.Drawing.Color color)
        {
            var y = this.LowerAlarmLevel;
            if (!isLowerLevel)
            {
                y = this.HigherAlarmLevel;
            }

            var line = this.wpfPlot.Plot.AddVerticalLine(y, color, 1, ScottPlot.LineStyle.Solid);

            // Hides the line's position label on the axis.
            line.PositionLabel = false;

            this.plottables.Add(line);
        }

        private void SetAxisLimits()
        {
            // Reached only through RedrawAll, after DrawData has filled the range and height
            // fields.
            if (ItemsSource == null) { return; }


            // Recomputes the same combined range that DrawData stored.
            xMin = min1;
            if (min1 > min2) { xMin = min2; }

            xMax = max1;
            if (max1 < max2) { xMax = max2; }

            var distance = Math.Abs(xMax - xMin);

            var probmax = prob1Max;
            if (prob1Max < prob2Max) { probmax = prob2Max; }


            // Adds a 10% margin on each side of the data range, so data 1..5 gives an x axis of
            // 0.6..5.4. The y axis runs from 0 to 10% above the tallest bar of either histogram.
            double axisXMin = xMin - distance * 0.1;
            double axisXMax = xMax + distance * 0.1;
            // When all values are equal the margin is ten bins on each side, so 4.0 or -4.0 gives
            // half the value's size (2..6 or -6..-2), and 0 gives ten thirds of a display step.
            if (xMin == xMax)
            {
                axisXMin = xMin - accuracy * (stepCount / 2);
                axisXMax = xMax + accuracy * (stepCount / 2);
            }

            // Both y axes (index 0 and 1) get the same limits so they stay aligned.
            this.wpfPlot.Plot.SetAxisLimits(xMin: axisXMin, xMax: axisXMax, yMin: 0, yMax: probmax * 1.1, yAxisIndex: 0);
            this.wpfPlot.Plot.SetAxisLimits(xMin: axisXMin, xMax: axisXMax, yMin: 0, yMax: probmax * 1.1, yAxisIndex: 1);
        }

        private void WpfPlot_MouseEnter(object sender, MouseEventArgs e)
        {
            // There is nothing to show until a redraw has created the line.
            if (this.mouseLine == null) { return; }
            this.mouseLine.IsVisible = true;
            this.wpfPlot.Refresh(false);
        }

        private void WpfPlot_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.mouseLine == null) { return; }
            this.mouseLine.IsVisible = false;
            this.wpfPlot.Refresh(false);
        }

        private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.ItemsSource == null ||
                this.mouseLine == null || this.ItemsSource == null || !this.ItemsSource.Any())
            {
                return;
            }

            if (!this.IsMouseLineVisible) { return; }

            (var mouseX, _) = wpfPlot.GetMouseCoordinates();

            // Clamps to the data range, not the wider axis range. With data 1..5, a pointer at x 7
            // puts the line at 5, and one at 0.7 puts it at 1.
            if (mouseX < this.xMin)
            {
                this.mouseLine.X = this.xMin;
            }
            else if (mouseX > this.xMax)
            {
                this.mouseLine.X = this.xMax;
            }
            else
            {
                this.mouseLine.X = mouseX;
            }


            this.wpfPlot.Refresh(false);

            // The N format uses the current culture with DecimalPlace digits and group separators.
            // For example, 1234.5 with DecimalPlace 2 gives "1,234.50" in an English culture.
            this.ToolTipText = this.mouseLine.X.ToString($"N{this.DecimalPlace}");


        }

        
    }

}
