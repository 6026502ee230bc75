/*
 * Draws a maintenance log's progress values against capture dates as a ScottPlot scatter chart,
 * with a vertical line and a two-layer marker that follow the mouse to the nearest capture.
 * Changes to Source, ShowExpectationLine or RecentDataCountText clear the plot and rebuild it
 * through RedrawAll when the captures and settings allow it. RedrawAll adds the plottables in a
 * fixed order and keeps handles that wpfPlot_MouseMove later moves. With the expectation line on,
 * a linear fit over the latest captures is extended to 100 % and its date goes to
 * ExpectedDateText. Clicking the plot toggles ShowMemo, and SelectedDateTimeIndex picks the memo
 * that MemoText reads and writes and the index the delete command receives.
 */
using DDTool.Application.DigitalMaintenanceLog;
using DDTool.UI.DigitalMaintenanceLog.ModalPopup;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace DDTool.UI.DigitalMaintenanceLog;

using DigitalMaintenanceLog = DDTool.Application.DigitalMaintenanceLog.DigitalMaintenanceLog;

/// <summary>
/// ProgressChart.xaml の相互作用ロジック
/// </summary>
public partial class ProgressChart : UserControl, INotifyPropertyChanged
{
    #region OtherObjects

    /// <summary>
    /// Colours are parsed from ARGB hex strings, so the leading pair is alpha and the first colour
    /// is fully transparent.
    /// </summary>
    private static readonly System.Drawing.Color transparent = System.Drawing.ColorTranslator.FromHtml("#00000000");
    private static readonly System.Drawing.Color graphColor1_White = System.Drawing.ColorTranslator.FromHtml("#FFE3E4E6");
    private static readonly System.Drawing.Color graphGridLine_Gray = System.Drawing.ColorTranslator.FromHtml("#FF505053");
    private static readonly System.Drawing.Color graphBack_DarkGray = System.Drawing.ColorTranslator.FromHtml("#FF262729");
    private static readonly System.Drawing.Color frameGray = System.Drawing.ColorTranslator.FromHtml("#FF949495");
    private static readonly System.Drawing.Color selectedBlue = System.Drawing.ColorTranslator.FromHtml("#FF73B9FC");
    private static readonly System.Drawing.Color graphLegendDark = System.Drawing.ColorTranslator.FromHtml("#FF5F646B");

    /// <summary>
    /// Handles to plottables added by RedrawAll. wpfPlot_MouseMove returns early while any of them
    /// is null, as after an empty Source.
    /// </summary>
    ScottPlot.Plottable.ScatterPlot? progressScatterPlot;
    ScottPlot.Plottable.MarkerPlot? highlightedCoreMarkerPlot;
    ScottPlot.Plottable.MarkerPlot? highlightedBackMarkerPlot;
    ScottPlot.Plottable.VLine? vLine;

    /// <summary>
    /// While true, wpfPlot_MouseMove stops moving the selection, so the highlighted capture stays
    /// fixed. It is a plain property that raises PropertyChanged.
    /// </summary>
    private bool showMemo;
    public bool ShowMemo { get => showMemo; set { showMemo = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowMemo))); } }

    /// <summary>
    /// Set by wpfPlot_MouseMove from the highlighted point's pixel position.
    /// </summary>
    private double toolTipPositionX;
    public double ToolTipPositionX { get => toolTipPositionX; set { toolTipPositionX = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipPositionX))); } }

    private double toolTipPositionY;
    public double ToolTipPositionY { get => toolTipPositionY; set { toolTipPositionY = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipPositionY))); } }

    /// <summary>
    /// Reads the memo at SelectedDateTimeIndex, or an empty string when there is no Source, no memo
    /// list or no item there. The setter replaces that item by removing and inserting at the same
    /// index. When the current item is null or the index is out of range, it writes nothing and
    /// raises nothing.
    /// </summary>
    public string MemoText { get => Source?.Memos?.ElementAtOrDefault(SelectedDateTimeIndex) ?? string.Empty; set { if (Source?.Memos?.ElementAtOrDefault(SelectedDateTimeIndex) != null) { Source?.Memos.RemoveAt(SelectedDateTimeIndex); Source?.Memos.Insert(SelectedDateTimeIndex, value); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MemoText))); } } }

    /// <summary>
    /// Drag state for moving the popup: set on mouse down over the Grid and cleared on mouse up or
    /// leave. dragOffset is the grab point in the Grid's own coordinates.
    /// </summary>
    private bool isDragging;
    private Point dragOffset;

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion


    #region DependencyProperties

    public DigitalMaintenanceLog Source { get => (DigitalMaintenanceLog)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(nameof(Source), typeof(DigitalMaintenanceLog), typeof(ProgressChart), new PropertyMetadata(null, OnSourceChanged));
    /// <summary>
    /// Runs on each new Source value, and a null Source leaves the plot as it was. With no
    /// captures, the stored handles are dropped along with the cleared plottables, so
    /// wpfPlot_MouseMove stops early instead of moving items that are no longer plotted. Either way
    /// the memo is closed after the refresh.
    /// </summary>
    private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ProgressChart chart) return;
        if (chart.Source is not DigitalMaintenanceLog source) return;

        if (source.CaptureDateTimes.Any() == false)
        {
            chart.wpfPlot.Plot.Clear();
            // Keeps the 0 to 100 % scale that DrawData also sets.
            chart.wpfPlot.Plot.SetAxisLimitsY(0, 100);
            chart.progressScatterPlot = null;
            chart.vLine = null;
            chart.highlightedBackMarkerPlot = null;
            chart.highlightedCoreMarkerPlot = null;
            // An earlier forecast date does not belong to this data.
            if (chart.ShowExpectationLine) chart.ExpectedDateText = "---";
        }
        else
        {
            chart.RedrawAll(source);
        }

        chart.wpfPlot.Refresh(lowQuality: false);
        chart.ShowMemo = false;
    }

    public ICommand PopupDeleteButtonCommand { get => (ICommand)GetValue(PopupDeleteButtonCommandProperty); set => SetValue(PopupDeleteButtonCommandProperty, value); }
    public static readonly DependencyProperty PopupDeleteButtonCommandProperty = DependencyProperty.Register(nameof(PopupDeleteButtonCommand), typeof(ICommand), typeof(ProgressChart), new PropertyMetadata(null));

    public string PopupDeleteButtonTooltip { get => (string)GetValue(PopupDeleteButtonTooltipProperty); set => SetValue(PopupDeleteButtonTooltipProperty, value); }
    public static readonly DependencyProperty PopupDeleteButtonTooltipProperty = DependencyProperty.Register(nameof(PopupDeleteButtonTooltip), typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Index of the capture under the mouse, used for CaptureDateTimes and Memos. It changes only
    /// while the memo is closed, so MemoText and deletion keep pointing at the frozen capture.
    /// </summary>
    public int SelectedDateTimeIndex { get => (int)GetValue(SelectedDateTimeIndexProperty); set => SetValue(SelectedDateTimeIndexProperty, value); }
    public static readonly DependencyProperty SelectedDateTimeIndexProperty = DependencyProperty.Register(nameof(SelectedDateTimeIndex), typeof(int), typeof(ProgressChart), new PropertyMetadata(0));

    public bool ShowExpectationLine { get => (bool)GetValue(ShowExpectationLineProperty); set => SetValue(ShowExpectationLineProperty, value); }
    public static readonly DependencyProperty ShowExpectationLineProperty = DependencyProperty.Register(nameof(ShowExpectationLine), typeof(bool), typeof(ProgressChart), new PropertyMetadata(false, OnShowExpectationLineChanged));
    private static void OnShowExpectationLineChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ProgressChart chart) return;
        if (chart.Source is not DigitalMaintenanceLog source) return;
        // With no captures nothing is drawn (as in OnSourceChanged); only the forecast text follows
        // the switch.
        if (source.CaptureDateTimes.Any() == false)
        {
            chart.ExpectedDateText = chart.ShowExpectationLine ? "---" : string.Empty;
            return;
        }
        // Without a recent-data count the line is not drawn; switching it off still redraws, so an
        // earlier trend line does not stay on screen.
        if (chart.ShowExpectationLine && chart.RecentDataCountText is null or "") return;

        // The trend line is added without a stored handle, so clearing and redrawing everything is
        // how it appears or disappears.
        chart.RedrawAll(source);
        chart.wpfPlot.Refresh(lowQuality: false);
        chart.ShowMemo = false;

        // Cleared after the redraw, because DrawExpectationLine returns without touching the text
        // when the line is off.
        if (chart.ShowExpectationLine == false) chart.ExpectedDateText = string.Empty;
    }

    public string RecentDataCountText { get => (string)GetValue(RecentDataCountTextProperty); set => SetValue(RecentDataCountTextProperty, value); }
    public static readonly DependencyProperty RecentDataCountTextProperty = DependencyProperty.Register(nameof(RecentDataCountText), typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty, OnRecentDataCountTextChanged));
    /// <summary>
    /// Redraws only when the line is on, a count is given and there are captures. Other changes
    /// take effect when Source or ShowExpectationLine next changes, since those read the current
    /// text.
    /// </summary>
    private static void OnRecentDataCountTextChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ProgressChart chart) return;
        if (chart.Source is not DigitalMaintenanceLog source) return;
        if (!chart.ShowExpectationLine) return;
        if (chart.RecentDataCountText is null or "") return;
        if (source.CaptureDateTimes.Any() == false) return;
        chart.RedrawAll(source);
        chart.wpfPlot.Refresh(lowQuality: false);
        chart.ShowMemo = false;
    }

    /// <summary>
    /// Short date of the forecast, "---" when no forecast can be made, empty when the line is off.
    /// </summary>
    public string ExpectedDateText { get => (string)GetValue(ExpectedDateTextProperty); set => SetValue(ExpectedDateTextProperty, value); }
    public static readonly DependencyProperty ExpectedDateTextProperty = DependencyProperty.Register(nameof(ExpectedDateText), typeof(string), typeof(ProgressChart), new PropertyMetadata(string.Empty));

    public bool HideMemo { get => (bool)GetValue(HideMemoProperty); set => SetValue(HideMemoProperty, value); }
    public static readonly DependencyProperty HideMemoProperty = DependencyProperty.Register(nameof(HideMemo), typeof(bool), typeof(ProgressChart), new PropertyMetadata(false, OnHideMemoChanged));
    /// <summary>
    /// Any change, to true or false, closes the memo.
    /// </summary>
    private static void OnHideMemoChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        if (obj is not ProgressChart chart) return;
        chart.ShowMemo = false;
    }
    #endregion


    #region InitializeMethods

    public ProgressChart()
    {
        // The plot is only styled here; its series are added later by RedrawAll.
        InitializeComponent();
        InitializeChart(wpfPlot);
        wpfPlot.Refresh(lowQuality: false);
    }
    /// <summary>
    /// Turns off zoom, pan, the benchmark and the default right-click handler, so mouse input on
    /// the plot only drives the selection. It then styles the axes with grid lines but no axis
    /// lines or visible tick marks.
    /// </summary>
    private void InitializeChart(ScottPlot.WpfPlot plt)
    {
        plt.Configuration.DoubleClickBenchmark = false;
        plt.Configuration.MiddleClickDragZoom = false;
        plt.Configuration.ScrollWheelZoom = false;
        plt.Configuration.Pan = false;
        plt.Configuration.RightClickDragZoom = false;
        plt.RightClicked -= plt.DefaultRightClickEvent;

        plt.Plot.YAxis.Line(false);
        plt.Plot.YAxis2.Line(false);
        plt.Plot.YAxis.MajorGrid(true, lineWidth: 0.1f);
        plt.Plot.YAxis.MinorGrid(false);
        plt.Plot.YAxis.TickMarkDirection(false);
        plt.Plot.YAxis.TickMarkColor(transparent);
        // N0 shows whole numbers with group separators, e.g. 12.6 as 13.
        plt.Plot.YAxis.TickLabelFormat((d) => d.ToString("N0") ?? "");
        plt.Plot.YAxis.TickLabelStyle(frameGray, fontName: "Meiryo UI", fontSize: 20);

        plt.Plot.XAxis.Line(false);
        plt.Plot.XAxis2.Line(false);
        plt.Plot.XAxis.MajorGrid(true, lineWidth: 0.1f);
        plt.Plot.XAxis.MinorGrid(false);
        plt.Plot.XAxis.TickMarkDirection(false);
        plt.Plot.XAxis.TickMarkColor(transparent);
        // X values are OLE Automation dates, which this turns back into month/day labels.
        plt.Plot.XAxis.TickLabelFormat("MM/dd", dateTimeFormat: true);
        plt.Plot.XAxis.TickLabelStyle(frameGray, fontName: "Meiryo UI", fontSize: 20);

        plt.Plot.Style(
          figureBackground: transparent,
          dataBackground: graphBack_DarkGray,
          grid: graphGridLine_Gray,
          tick: graphColor1_White,
          axisLabel: graphColor1_White
          );
    }

    /// <summary>
    /// Clear removes all plottables, so every handle is reassigned in the steps below. Later
    /// additions draw on top, so the markers cover the data, vertical line and trend line. The
    /// vertical line and points start at X = 0, the OA date origin, and stay there until the first
    /// mouse move.
    /// </summary>
    private void RedrawAll(DigitalMaintenanceLog source)
    {
        wpfPlot.Plot.Clear();
        DrawData(source);
        DrawVLine();
        DrawExpectationLine(source);
        DrawPoints();
    }

    private void DrawData(DigitalMaintenanceLog source)
    {
        // Each capture becomes an OA date and each progress fraction a percentage (0.42 becomes
        // 42). The scatter pairs the two arrays by position.
        double[] xs = source.CaptureDateTimes.Select(d => d.ToOADate()).ToArray();
        double[] ys = source.Progresses.Select(p => p * 100).ToArray();
        progressScatterPlot = wpfPlot.Plot.AddScatter(xs, ys, graphColor1_White, lineWidth: 3, markerSize: 18);

        // Limits come from the first and last entries, padded by one day each side. Captures on
        // days 10 and 20 give limits from day 9 to day 21, and a single capture gives a two-day
        // range around it.
        TimeSpan offset = TimeSpan.FromDays(1);
        wpfPlot.Plot.SetAxisLimitsX((source.CaptureDateTimes.FirstOrDefault() - offset).ToOADate(), (source.CaptureDateTimes.LastOrDefault() + offset).ToOADate());
        wpfPlot.Plot.SetAxisLimitsY(0, 100);
    }

    private void DrawVLine()
    {
        vLine = wpfPlot.Plot.AddVerticalLine(0, graphColor1_White);
    }

    private void DrawExpectationLine(DigitalMaintenanceLog source)
    {
        // A forecast needs at least three captures. With only two, the fit would just pass through
        // both points, and "---" replaces any earlier forecast date.
        if (ShowExpectationLine == false) return;
        if (source.CaptureDateTimes.Count <= 2)
        {
            ExpectedDateText = "---";
            return;
        }

        // Number of latest captures fed to the fit: the parsed text clamped to 2 through Count, or
        // all captures when the text is not an integer. With 10 captures, "1" gives 2, "5" gives 5
        // and "50" gives 10.
        int count;
        if (int.TryParse(RecentDataCountText, out int parsedCount))
        {
            count = Math.Clamp(parsedCount, 2, source.CaptureDateTimes.Count);
        }
        else
        {
            count = source.CaptureDateTimes.Count;
        }
        double[] trueValues_x = source.CaptureDateTimes.TakeLast(count).Select(x => x.ToOADate()).ToArray();
        double[] trueValues_y = source.Progresses.TakeLast(count).Select(y => y * 100).ToArray();
        // Least-squares fit of percentage against OA date. Solving slope * x + offset = 100 gives
        // the date the trend reaches 100 %: offset 20 and slope 2 per day give x = (100 − 20) / 2
        // = 40.
        var reg = new ScottPlot.Statistics.LinearRegressionLine(trueValues_x, trueValues_y);
        var expectedValue_x = (100 - reg.offset) / reg.slope;

        // A flat trend gives infinity or NaN, which fail both range comparisons. The range check
        // runs first, so FromOADate in the second check never gets a value it would reject. A
        // falling trend puts 100 % in the past and fails the second check.
        if (IsValidOADate(expectedValue_x) == false || IsWithinOneThousandDays(expectedValue_x, source.CaptureDateTimes.LastOrDefault()) == false)
        {
            ExpectedDateText = "---";
            return;
        }

        // The segment runs from the first capture used in the fit to the forecast point. Both ends
        // lie on the fitted line rather than on the data, so it ends at 100.
        double[] xs =
    [
      source.CaptureDateTimes.ElementAt(source.CaptureDateTimes.Count - count).ToOADate(),
      expectedValue_x,
  ];
        double[] ys =
    [
      reg.slope * xs[0] + reg.offset,
      reg.slope * xs[1] + reg.offset
  ];
        _ = wpfPlot.Plot.AddScatter(xs, ys, selectedBlue, lineWidth: 2, markerSize: 0);
        // Formatted with the current culture's short date pattern.
        ExpectedDateText = DateTime.FromOADate(xs[1]).ToShortDateString();
    }
    private void DrawPoints()
    {
        highlightedBackMarkerPlot = wpfPlot.Plot.AddPoint(0, 0, graphColor1_White, 22);
        highlightedCoreMarkerPlot = wpfPlot.Plot.AddPoint(0, 0, selectedBlue, 18);
    }

    /// <summary>
    /// Bounds that DateTime.FromOADate accepts; it throws an ArgumentException outside them.
    /// </summary>
    private static bool IsValidOADate(double oaDateTime)
    {
        return oaDateTime >= -657435 && oaDateTime <= 2958465.99999999;
    }
    /// <summary>
    /// The forecast must be strictly after the last capture and at most 1000 days later, so 1000
    /// days and one minute fails.
    /// </summary>
    private static bool IsWithinOneThousandDays(double oaDateTime, DateTime fromDateTime)
    {
        DateTime dateTime = DateTime.FromOADate(oaDateTime);
        return dateTime > fromDateTime && dateTime <= fromDateTime + TimeSpan.FromDays(1000);
    }
    #endregion


    #region CommandMethods
    /// <summary>
    /// Snaps to the capture whose X is nearest the mouse's X, whatever the Y, and moves the line
    /// and both markers there.
    /// </summary>
    private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
    {
        if (progressScatterPlot is null || vLine is null || highlightedBackMarkerPlot is null || highlightedCoreMarkerPlot is null) return;

        var (mouseX, _) = wpfPlot.GetMouseCoordinates();
        var (x, y, index) = progressScatterPlot.GetPointNearestX(mouseX);

        if (ShowMemo == false)
        {
            SelectedDateTimeIndex = index;
            vLine.X = x;
            highlightedBackMarkerPlot.X = x;
            highlightedBackMarkerPlot.Y = y;
            highlightedCoreMarkerPlot.X = x;
            highlightedCoreMarkerPlot.Y = y;
            // This matches whenever Source and its captures are non-null. ElementAtOrDefault
            // returns a default DateTime rather than null for a missing index, so only the ?.
            // chain can yield null.
            if (Source?.CaptureDateTimes?.ElementAtOrDefault(index) is DateTime dateTime)
            {
                selectedDateTimeText.Text = $"{dateTime.ToShortDateString()}  {dateTime.ToShortTimeString()}";
                // SelectedDateTimeIndex does not raise this itself, so bindings re-read the memo
                // for the new index here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MemoText)));
            }
            wpfPlot.Refresh(false);
        }

        // Runs even while the memo is open, so the anchor follows the frozen point if the plot
        // layout changes. The markers hold that point.
        var (xPx, yPx) = wpfPlot.Plot.GetPixel(highlightedCoreMarkerPlot.X, highlightedCoreMarkerPlot.Y);
        if (isDragging) return;
        // Plot pixels are scaled by the display's DPI, Canvas positions are not. Offsets by half of
        // the 10-unit anchor Border so it is centred on the point.
        ToolTipPositionX = xPx / wpfPlot.Configuration.DpiStretchRatio - 5f;
        ToolTipPositionY = yPx / wpfPlot.Configuration.DpiStretchRatio - 5f;
    }
    private void wpfPlot_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // With no Source or no captures the popup stays closed.
        if (Source is null || Source.CaptureDateTimes.Count == 0)
        {
            ShowMemo = false;
            return;
        }
        // The memo opens beside its point, wherever an earlier drag moved it.
        popup.HorizontalOffset = 0;
        popup.VerticalOffset = 0;
        // A click opens the memo and freezes the selection, and the next click closes it.
        ShowMemo = !ShowMemo;
    }
    private void PopupDeleteButton_Click(object sender, RoutedEventArgs e)
    {
        // Does nothing when no command is bound or it cannot execute.
        if (PopupDeleteButtonCommand is null || PopupDeleteButtonCommand.CanExecute(0) == false) return;
        ShowMemo = false;
        // The memo is closed first, and the command gets the frozen capture's index.
        PopupDeleteButtonCommand?.Execute(SelectedDateTimeIndex);
    }
    private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is not UIElement element) return;
        isDragging = true;
        // Grab point inside the Grid, measured against the Grid that moves with the popup.
        dragOffset = e.GetPosition(element);
    }
    private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        isDragging = false;
    }
    private void Grid_MouseMove(object sender, MouseEventArgs e)
    {
        if (isDragging == false) return;
        if (sender is not UIElement element) return;
        // Grabbed at (20, 10) with the mouse now at (26, 7), the popup moves 6 right and 3 up.
        Point mousePosition = e.GetPosition(element);
        // Moves the popup by how far the mouse is from the point it grabbed, which then stays under
        // the mouse.
        popup.HorizontalOffset += mousePosition.X - dragOffset.X;
        popup.VerticalOffset += mousePosition.Y - dragOffset.Y;
    }
    private void Grid_MouseLeave(object sender, MouseEventArgs e)
    {
        // Ends the drag here, so a button release outside the Grid cannot leave the flag set.
        isDragging = false;
    }
    #endregion


    #region ScreenSettings

    /// <summary>
    /// Window.GetWindow returns null until the control is in a window's tree, so subscribing waits
    /// for Loaded.
    /// </summary>
    private void root_Loaded(object sender, RoutedEventArgs e) => RegisterParentEvent();
    private void root_Unloaded(object sender, RoutedEventArgs e) => UnregisterParentEvent();

    /// <summary>
    /// Kept so Unloaded detaches from the same window that Loaded attached to.
    /// </summary>
    Window? parentWindow;
    private void RegisterParentEvent()
    {
        parentWindow = Window.GetWindow(this);
        if (parentWindow is not null)
        {
            parentWindow.LocationChanged += OnWindowChanged;
            parentWindow.SizeChanged += OnWindowChanged;
        }
    }
    private void UnregisterParentEvent()
    {
        if (parentWindow is not null)
        {
            parentWindow.LocationChanged -= OnWindowChanged;
            parentWindow.SizeChanged -= OnWindowChanged;
        }
        parentWindow = null;
    }

    /// <summary>
    /// A WPF popup does not follow its window, so the memo is closed when the window moves or
    /// resizes.
    /// </summary>
    private void OnWindowChanged(object? sender, EventArgs e)
    {
        ShowMemo = false;
    }

    #endregion
}
