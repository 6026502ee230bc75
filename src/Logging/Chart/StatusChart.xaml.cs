/*
 * Draws one or two step-shaped integer status traces against time with ScottPlot, fed by bound
 * dependency properties that pair value collections with timestamp collections index by index. The
 * constructor styles the plot once and reports axis moves through AxisLimitsChanged. Flipping
 * DataUpdateToggle clears the plot and rebuilds every series. SetAxisLimitsXWithoutEvent lets a
 * caller push X limits in without that event firing back. A transparent two-point series spans the
 * view dates, so the plot holds points at both ends of the view area even when the status data
 * covers less.
 */
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Logging.Chart;

/// <summary>
/// Interaction logic for StatusChart.xaml
/// </summary>
public partial class StatusChart : UserControl
{
  /// <summary>
  /// Carries the plot's current limits after an axis change, but is raised only while ItemsSource1
  /// and TimeStamps1 are both set.
  /// </summary>
  public event EventHandler<AxisLimits>? AxisLimitsChanged;

  public DateTime FirstDateOfViewArea
  {
    get => (DateTime)GetValue(FirstDateOfViewAreaProperty);
    set => SetValue(FirstDateOfViewAreaProperty, value);
  }

  public static readonly DependencyProperty FirstDateOfViewAreaProperty =
      DependencyProperty.Register(nameof(FirstDateOfViewArea), typeof(DateTime), typeof(StatusChart),
          new PropertyMetadata(default(DateTime)));


  public DateTime LastDateOfViewArea
  {
    get => (DateTime)GetValue(LastDateOfViewAreaProperty);
    set => SetValue(LastDateOfViewAreaProperty, value);
  }

  public static readonly DependencyProperty LastDateOfViewAreaProperty =
      DependencyProperty.Register(nameof(LastDateOfViewArea), typeof(DateTime), typeof(StatusChart),
          new PropertyMetadata(default(DateTime)));


  public bool DataUpdateToggle
  {
    get => (bool)GetValue(DataUpdateToggleProperty);
    set => SetValue(DataUpdateToggleProperty, value);
  }

  /// <summary>
  /// The value itself is never read. Any flip, true to false or false to true, runs
  /// OnChartDataChanged, so a binding source toggles it to request a redraw. Setting the same value
  /// again does not fire the callback.
  /// </summary>
  public static readonly DependencyProperty DataUpdateToggleProperty =
     DependencyProperty.Register(
         "DataUpdateToggle", 
         typeof(bool), 
         typeof(StatusChart), 
         new PropertyMetadata(false, OnChartDataChanged));

  /// <summary>
  /// RedrawAll only rebuilds the plottables. The Refresh that follows is what makes the new content
  /// visible.
  /// </summary>
  private static void OnChartDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
  {
    if (obj is StatusChart sc)
    {
      sc.RedrawAll();
      sc.wpfPlot.Refresh();
    }
  }


  /// <summary>
  /// Paired index by index with TimeStamps1. If the counts differ or either collection is empty, no
  /// status line is drawn.
  /// </summary>
  public ICollection<int>? ItemsSource1
  {
    get => (ICollection<int>)GetValue(ItemsSource1Property);
    set => SetValue(ItemsSource1Property, value);
  }

  public static readonly DependencyProperty ItemsSource1Property =
      DependencyProperty.Register(nameof(ItemsSource1), typeof(ICollection<int>), typeof(StatusChart),
          new PropertyMetadata(null));


  public ICollection<int>? ItemsSource2
  {
    get => (ICollection<int>)GetValue(ItemsSource2Property);
    set => SetValue(ItemsSource2Property, value);
  }

  public static readonly DependencyProperty ItemsSource2Property =
      DependencyProperty.Register(nameof(ItemsSource2), typeof(ICollection<int>), typeof(StatusChart),
          new PropertyMetadata(null));


  public ICollection<DateTime>? TimeStamps1
  {
    get => (ICollection<DateTime>)GetValue(TimeStamps1Property);
    set => SetValue(TimeStamps1Property, value);
  }

  public static readonly DependencyProperty TimeStamps1Property =
      DependencyProperty.Register(nameof(TimeStamps1), typeof(ICollection<DateTime>), typeof(StatusChart),
          new PropertyMetadata(null));


  public ICollection<DateTime>? TimeStamps2
  {
    get => (ICollection<DateTime>)GetValue(TimeStamps2Property);
    set => SetValue(TimeStamps2Property, value);
  }

  public static readonly DependencyProperty TimeStamps2Property =
      DependencyProperty.Register(nameof(TimeStamps2), typeof(ICollection<DateTime>), typeof(StatusChart),
          new PropertyMetadata(null));


  public StatusChart()
  {
    InitializeComponent();
    InitializeChart(wpfPlot);
    wpfPlot.Refresh();

    // Axis moves on a chart with no primary data are not reported.
    wpfPlot.AxesChanged += (s, e) =>
    {
      if (ItemsSource1 is null || TimeStamps1 is null)
        return;
      AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
    };
  }

  private static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
  private static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#AAE3E4E6");
  private static readonly System.Drawing.Color graphGridLine_Gray = System.Drawing.ColorTranslator.FromHtml("#FF505053");
  private static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
  private static readonly System.Drawing.Color frameGray = System.Drawing.ColorTranslator.FromHtml("#FF949495");
  private static readonly System.Drawing.Color graphColor2 = System.Drawing.ColorTranslator.FromHtml("#1AA7ABB2");

  private void InitializeChart(WpfPlot plt)
  {
    // Mouse zoom, pan and the default right-click menu are turned off, so axis limits change only
    // through code.
    plt.Configuration.DoubleClickBenchmark = false;
    plt.Configuration.MiddleClickDragZoom = false;
    plt.Configuration.ScrollWheelZoom = false;
    plt.Configuration.Pan = false;
    plt.Configuration.RightClickDragZoom = false;
    plt.RightClicked -= plt.DefaultRightClickEvent;

    //----------------------------------기본 line 제거

    plt.Plot.YAxis.Line(false);
    plt.Plot.YAxis2.Line(false);

    // Y tick labels and marks are transparent, so only the grid lines mark the levels. Equal
    // minimum and maximum sizes fix the axis width at 80 whatever the label text.
    plt.Plot.YAxis.MajorGrid(true, lineWidth: 0.1f);
    plt.Plot.YAxis.MinorGrid(false);
    plt.Plot.YAxis.TickMarkDirection(false);
    plt.Plot.YAxis.TickMarkColor(transparent);
    plt.Plot.YAxis.TickLabelStyle(
      color: transparent, 
      fontName: "mairyo ui", 
      fontSize: 20);

    plt.Plot.YAxis.Layout(padding: 0, minimumSize: 80, maximumSize:80);

    plt.Plot.XAxis.Line(false);
    plt.Plot.XAxis2.Line(false);

    plt.Plot.XAxis.MajorGrid(true, lineWidth: 0.1f);
    plt.Plot.XAxis.MinorGrid(false);
    plt.Plot.XAxis.TickMarkDirection(false);
    plt.Plot.XAxis.TickMarkColor(transparent);

    // dateTimeFormat makes ScottPlot read the X values as OLE Automation dates and show date and
    // time on two lines.
    plt.Plot.XAxis.TickLabelFormat("MM/dd" + Environment.NewLine + "HH:mm:ss", dateTimeFormat:true);
    plt.Plot.XAxis.TickLabelStyle(
      color:frameGray, 
      fontName: "mairyo ui",
      fontSize: 20);

    plt.Plot.XAxis.Layout(padding: 0, minimumSize: 50, maximumSize: 50);

    plt.Plot.XAxis2.Layout(padding: 0);

    //----------------------------------기본 배경 제거
    plt.Plot.Style(
        figureBackground: transparent,
        dataBackground: graphBack_DarkGray,
        grid: graphGridLine_Gray,
        axisLabel: graphColor1_White);
  }

  private void RedrawAll(bool isSelectionUpdate = false)
  {
    // Clear removes every plottable, including the transparent span series, so each redraw starts
    // from an empty plot.
    wpfPlot.Plot.Clear();

    DrawTimeStampDummyData();
    DrawStatusLines(isSelectionUpdate);
  }

  private void DrawTimeStampDummyData()
  {
    // A default DateTime means the bound is unset. The series is skipped if either end is missing.
    if (FirstDateOfViewArea == default || LastDateOfViewArea == default)
      return;
    double[] xs, ys;
    xs = [
      FirstDateOfViewArea.ToOADate(), 
      LastDateOfViewArea.ToOADate()];
    ys = [0, 0];

    var sig = wpfPlot.Plot.AddSignalXY(xs, ys, color: transparent);
    // Placing the series on the secondary Y axis keeps its zero values off the primary axis, whose
    // limits DrawStatusLines sets.
    sig.YAxisIndex = 1;
  }

  private void DrawStatusLines(bool isSelectionUpdate = false)
  {
    if (ItemsSource1 is null || TimeStamps1 is null)
      return;
    // The first series must be non-empty and have equal counts, or only the span series is drawn.
    if (!ItemsSource1.Any() || !TimeStamps1.Any() || ItemsSource1.Count != TimeStamps1.Count)
      return;
    double[] xs1 = TimeStamps1.Select(t => t.ToOADate()).ToArray();

    // When the second series is unusable, a single lane is drawn. Values are plotted as they are
    // inside band 0..1, and the Y range is set to -1..2.
    if (ItemsSource2 is null || TimeStamps2 is null || 
        !ItemsSource2.Any() || !TimeStamps2.Any() || 
        ItemsSource2.Count != TimeStamps2.Count)
    {
      double[] ys1 = ItemsSource1.Select(y => (double)y).ToArray();

      DrawStatusLine(xs1, ys1, 0);
      wpfPlot.Plot.SetAxisLimitsY(-1, 2);
      return;
    }

    // In two-lane mode the first series is lifted by 2 into band 2..3, while the second stays in
    // 0..1. For example, a state of 1 in the first series is plotted at 3. The limits -1..4 show
    // both lanes with a margin.
    double[] ys1Lifted = ItemsSource1.Select(y => (double)y + 2.0).ToArray();
    DrawStatusLine(xs1, ys1Lifted, 1);

    double[] xs2 = TimeStamps2.Select(t => t.ToOADate()).ToArray();
    double[] ys2 = ItemsSource2.Select(y => (double)y + 0.0).ToArray();
    DrawStatusLine(xs2, ys2, 0);

    wpfPlot.Plot.SetAxisLimitsY(-1, 4);
  }

  /// <summary>
  /// offsetIndex picks the lane. The shaded span runs from 2*offsetIndex to 2*offsetIndex+1, so
  /// index 1 gives 2..3.
  /// </summary>
  private void DrawStatusLine(double[] xs, double[] ys, int offsetIndex)
  {
    if (!xs.Any() || ys is null || ys is not null && ys.Length == 0)
      return;

    var vspan = wpfPlot.Plot.AddVerticalSpan(offsetIndex * 2, 1 + offsetIndex * 2, graphColor2);
    vspan.BorderLineStyle = LineStyle.None;

    //----------------------------------추가
    var line = wpfPlot.Plot.AddSignalXY(xs, ys, color: graphColor1_White);
    line.LineWidth = 2;
    line.MarkerSize = 8;
    // Each value is held until the next timestamp, so state changes show as square steps.
    line.StepDisplay = true;
  }

  internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
  {
    // With the event off, setting X and rendering does not raise AxisLimitsChanged, so the limits
    // are not echoed back to their source. Only X changes; the Y limits stay as they are.
    wpfPlot.Configuration.AxesChangedEventEnabled = false;
    wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
    wpfPlot.Render();
    wpfPlot.Configuration.AxesChangedEventEnabled = true;
  }
}
