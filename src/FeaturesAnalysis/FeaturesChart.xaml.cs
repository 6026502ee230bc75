/*
 * Draws one series of feature values with ScottPlot inside a WPF user control, adding optional
 * alarm-level lines and a horizontal line that follows the mouse. Changes to the bound dependency
 * properties call RedrawAll, which clears the plot and rebuilds the series, mouse line, alarm
 * lines and Y limits in that order, then Refresh renders the result. RedrawAll stores
 * featuresSignalPlot, mouseLine, yMin and yMax, and the mouse handlers read them to move the line
 * and publish its value through ToolTipText and INotifyPropertyChanged. IsMouseLineVisible is a
 * plain property read only during a redraw and in MouseMove, so setting it takes effect at the
 * next redraw.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ScottPlot.Plottable;
using Color = System.Drawing.Color;
using System;

namespace DDTool.UI.FeaturesAnalysis;

public partial class FeaturesChart : UserControl, INotifyPropertyChanged
{
    private string toolTipText = string.Empty;
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Not a dependency property and has no change callback, so setting it alone triggers no
    /// redraw; DrawMouseLine reads it to decide whether to create mouseLine, and wpfPlot_MouseMove
    /// stops moving the line while it is false.
    /// </summary>
    public bool IsMouseLineVisible { get;  set; }
    public string ToolTipText
    {
        get => toolTipText;
        set
        {
            // PropertyChanged is raised on every assignment, including a repeat of the current
            // text.
            toolTipText = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ToolTipText)));
        }
    }

    public FeaturesChart()
	{
        // InitializeComponent must run first because it creates the wpfPlot element that the next
        // two calls use.
        InitializeComponent();
        InitializeChart(wpfPlot);
        wpfPlot.Refresh(lowQuality: false);    // 画面切り替え毎に描画しないとPlotType指定でバグる
    }
    #region 外部から受け取る
    // １時停止前の最後の方のデータ
    public List<double>? HiddenItemsSource
    {
        get { return (List<double>?)GetValue(HiddenItemsSourceProperty); }
        set { SetValue(HiddenItemsSourceProperty, value); }
    }

    /// <summary>
    /// New hidden data redraws the chart, since it takes part in the axis range.
    /// </summary>
    public static readonly DependencyProperty HiddenItemsSourceProperty =
        DependencyProperty.Register(nameof(HiddenItemsSource), typeof(List<double>), typeof(FeaturesChart), new PropertyMetadata(null, OnItemsSourceChanged));

    /// <summary>
    /// The plotted series, whose X positions are list indices; RedrawAll, DrawData and the mouse
    /// handlers all read this property directly.
    /// </summary>
    public List<double>? ItemsSource
    {
        get { return (List<double>?)GetValue(ItemsSourceProperty); }
        set { SetValue(ItemsSourceProperty, value); }
    }

    // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(List<double>), typeof(FeaturesChart), new PropertyMetadata(null,OnItemsSourceChanged));

    /// <summary>
    /// When the control or the list is null, the method returns without touching the plot, so
    /// whatever was drawn before stays on screen.
    /// </summary>
    private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        var control = obj as FeaturesChart;
        var newList = control?.ItemsSource;
        // This callback is also registered for IsFromMachineConditionData and HiddenItemsSource, so
        // it reads ItemsSource from the control instead of using e.NewValue, which would be a bool
        // or the hidden list in those cases.
        if (control == null || newList == null)
        {
            return;
        }
      
        // データがないもしくは空の場合
        if(!newList.Any())
        {
            // Clear removes everything, alarm lines and the mouse line included, so an empty list
            // leaves a blank chart.
            control.wpfPlot.Plot.Clear();
            control.wpfPlot.Refresh(lowQuality: false);
            return;
        }

        // RedrawAll only rebuilds the plot's contents, and the Refresh call that follows renders
        // them.
        control.RedrawAll(newList);
        control.wpfPlot.Refresh(lowQuality: false);
    }

    public double LowerAlarmLevel
    {
        get { return (double)GetValue(LowerAlarmLevelProperty); }
        set { SetValue(LowerAlarmLevelProperty, value); }
    }

    // Using a DependencyProperty as the backing store for LowerAlarmLevel.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty LowerAlarmLevelProperty =
        DependencyProperty.Register(nameof(LowerAlarmLevel), typeof(double), typeof(FeaturesChart), new PropertyMetadata(double.NaN, OnLowerAlarmLevelChanged));

    /// <summary>
    /// A new level set while there is no data is only stored here; it is drawn the next time
    /// ItemsSource changes.
    /// </summary>
    private static void OnLowerAlarmLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        var control = obj as FeaturesChart;
        var data = control?.ItemsSource;
        if (control == null || data == null || data.Count == 0)
        {
            return;
        }

        control.RedrawAll(data);
        control.wpfPlot.Refresh(lowQuality: false);
    }

    public double HigherAlarmLevel
    {
        get { return (double)GetValue(HigherAlarmLevelProperty); }
        set { SetValue(HigherAlarmLevelProperty, value); }
    }

    // Using a DependencyProperty as the backing store for HigherAlarmLevel.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty HigherAlarmLevelProperty =
        DependencyProperty.Register(nameof(HigherAlarmLevel), typeof(double), typeof(FeaturesChart), new PropertyMetadata(double.NaN, OnHigherAlarmLevelPropertyChanged));

    /// <summary>
    /// Works like OnLowerAlarmLevelChanged; the lines appear only once both levels are non-NaN (see
    /// DrawAlarmLevelLines).
    /// </summary>
    private static void OnHigherAlarmLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
        var control = obj as FeaturesChart;
        var data = control?.ItemsSource;
        if (control == null || data == null || data.Count == 0)
        {
            return;
        }

        control.RedrawAll(data);
        control.wpfPlot.Refresh(lowQuality: false);
    }

    /// <summary>
    /// Has no change callback, so a new value picks the series colour only at the next redraw
    /// triggered by another property.
    /// </summary>
    public bool IsHighlight
    {
        get { return (bool)GetValue(IsHighlightProperty); }
        set { SetValue(IsHighlightProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsHighlight.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsHighlightProperty =
        DependencyProperty.Register(nameof(IsHighlight), typeof(bool), typeof(FeaturesChart), new PropertyMetadata(false));

    /// <summary>
    /// Sets the digit count for the tooltip ("N" format) and the fallback span for all-zero data in
    /// SetAxisLimits; it has no callback, so a change triggers no redraw.
    /// </summary>
    public int DecimalPlace
    {
        get { return (int)GetValue(DecimalPlaceProperty); }
        set { SetValue(DecimalPlaceProperty, value); }
    }

    // Using a DependencyProperty as the backing store for DecimalPlace.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty DecimalPlaceProperty =
        DependencyProperty.Register(nameof(DecimalPlace), typeof(int), typeof(FeaturesChart), new PropertyMetadata(0));

    /// <summary>
    /// Defaults to true, and it shares OnItemsSourceChanged so that switching modes redraws the
    /// chart at once.
    /// </summary>
    public bool IsFromMachineConditionData
    {
        get { return (bool)GetValue(IsFromMachineConditionDataProperty); }
        set { SetValue(IsFromMachineConditionDataProperty, value); }
    }

    // Using a DependencyProperty as the backing store for IsFromMachineConditionData.  This enables animation, styling, binding, etc...
    public static readonly DependencyProperty IsFromMachineConditionDataProperty =
        DependencyProperty.Register(nameof(IsFromMachineConditionData), typeof(bool), typeof(FeaturesChart), new PropertyMetadata(true, OnItemsSourceChanged));
    #endregion

    #region Initial
    /// <summary>
    /// Colours are #AARRGGBB; transparent serves as the figure background and also hides the signal
    /// line in the min/max mode of DrawData.
    /// </summary>
    private static readonly Color transparent = ColorTranslator.FromHtml("#00000000");
    private static readonly Color graphColor1_White = ColorTranslator.FromHtml("#FFE3E4E6");
    private static readonly Color graphColor2_Gray = ColorTranslator.FromHtml("#FFA7ABB2");
    private static readonly Color graphBack_DarkGray = ColorTranslator.FromHtml("#FF262729");
    private static readonly Color negativeYellow = ColorTranslator.FromHtml("#FFFEEC34");
    private static readonly Color negativeRed = ColorTranslator.FromHtml("#FFFC3856");
    private static readonly Color selectedBlue = ColorTranslator.FromHtml("#FF73B9FC");

    /// <summary>
    /// With drag, wheel, pan and right-drag zoom turned off, the Y limits set by SetAxisLimits stay
    /// as computed instead of being changed by the user.
    /// </summary>
    private void InitializeChart(ScottPlot.WpfPlot plt)
    {
        //ダブルクリックでは自動調整しない
        plt.Configuration.DoubleClickBenchmark = false;

        //ドラッグでズームはしない
        plt.Configuration.MiddleClickDragZoom = false;
        plt.Configuration.ScrollWheelZoom = false;

        plt.Configuration.Pan = false;
        plt.Configuration.RightClickDragZoom = false;

        // Detaching the default handler removes ScottPlot's built-in right-click menu.
        plt.RightClicked -= plt.DefaultRightClickEvent;


        plt.Plot.YAxis.MajorGrid(false);
        plt.Plot.YAxis.MinorGrid(false);

        plt.Plot.XAxis.MajorGrid(false);
        plt.Plot.XAxis.MinorGrid(false);

        plt.Plot.Frameless();

        // The figure background is transparent so the parent's background shows around the dark
        // data area.
        plt.Plot.Style(transparent, graphBack_DarkGray);
    }
    #endregion

    /// <summary>
    /// The order matters: Clear must come first, the lines are added after the series so they draw
    /// on top of it, and the axis limits are set last from the data just drawn.
    /// </summary>
    private void RedrawAll(List<double> itemsSource)
    {
        wpfPlot.Plot.Clear();
   
        DrawData();

        DrawMouseLine();

        DrawAlarmLevelLines();

        SetAxisLimits();
    }

    private void DrawData()
    {
        // X values are the indices as doubles, so three samples give xs = {0, 1, 2}.
        var xs = Enumerable.Range(0, ItemsSource!.Count).Select(i => i * 1.0).ToArray();
        var ys = ItemsSource!.ToArray();

        Color targetColor;
        if (IsHighlight == true)
        {
            targetColor = graphColor1_White;
        }
        else
        {
            targetColor = graphColor2_Gray;
        }


        // In machine-condition mode the series is drawn as a line. Otherwise it is added in
        // transparent colour, so featuresSignalPlot is still set for the mouse handler, and only
        // its extremes are shown: {3, 7, 5} gives lines at 3 and 7.
        if(IsFromMachineConditionData == true)
        {
            featuresSignalPlot = wpfPlot.Plot.AddSignalXY(xs, ys, targetColor);
            return;
        }
        else
        {
            featuresSignalPlot = wpfPlot.Plot.AddSignalXY(xs, ys, transparent);

            wpfPlot.Plot.AddHorizontalLine(ItemsSource!.Min(), targetColor, 1, ScottPlot.LineStyle.Solid);
            wpfPlot.Plot.AddHorizontalLine(ItemsSource!.Max(), targetColor, 1, ScottPlot.LineStyle.Solid);
        }
    }

    /// <summary>
    /// マウス位置に引く線
    /// </summary>
    private void DrawMouseLine()
    {
        if(IsMouseLineVisible == true)
        {
            // Created at Y = 0 and hidden; WpfPlot_MouseEnter shows it and wpfPlot_MouseMove sets
            // its Y.
            mouseLine = wpfPlot.Plot.AddHorizontalLine(0, selectedBlue, 1, ScottPlot.LineStyle.Solid);
            mouseLine.IsVisible = false;
        }
    }

    private void DrawAlarmLevelLines()
    {
        // Both levels must be numbers; if either is NaN, neither line is drawn.
        if(double.IsNaN(LowerAlarmLevel) || double.IsNaN(HigherAlarmLevel))
        {
            return;
        }

        DrawHorizontalLine(isLowerLevel: true, negativeYellow);
        DrawHorizontalLine(isLowerLevel: false, negativeRed);

    }

    private void DrawHorizontalLine(bool isLowerLevel,Color color)
    {
        var targetAlarmValue = LowerAlarmLevel;
        if (!isLowerLevel)
        {
            targetAlarmValue = HigherAlarmLevel;
        }

        var line = wpfPlot.Plot.AddHorizontalLine(targetAlarmValue, color, 1, ScottPlot.LineStyle.Solid);
        // Turns off the value label that the line would otherwise show on the axis.
        line.PositionLabel = false;
    }

    private void SetAxisLimits()
    {
        // Limits are set only when both lists have data; otherwise yMin and yMax keep the values
        // from an earlier redraw.
        if (
            ItemsSource == null) return;
        if(ItemsSource.Any() == false) return;
        if (HiddenItemsSource == null) return;
        if (HiddenItemsSource.Any() == false) return;

        // yMin is the lowest value across both lists and yMax the highest; items {4, 9} with
        // hidden {2, 6} give yMin 2 and yMax 9.
        var dataMinValue_1 = ItemsSource!.Min();
        var dataMinValue_2 = HiddenItemsSource!.Min();
        yMin = dataMinValue_1;
        if(dataMinValue_1 > dataMinValue_2)
        {
            yMin = dataMinValue_2;
        }

        var dataMaxValue_1 = ItemsSource!.Max();
        var dataMaxValue_2 = HiddenItemsSource!.Max();
        yMax = dataMaxValue_1;
        if(dataMaxValue_1 < dataMaxValue_2)
        {
            yMax = dataMaxValue_2;
        }

        // Adds 10 % of the combined range above and below. For example, with min 2 and max 12,
        // diff is 10 and the axis runs from 1 to 13. If every value is equal, the value itself (or
        // one display step for 0) stands in for the range, so 50 gives an axis from 45 to 55.
        var diff = Math.Abs(yMax - yMin);
        if(diff == 0)
        {
            // With every value 0 and DecimalPlace 2, diff becomes 0.01 and the axis runs from
            // -0.001 to 0.001.
            diff = yMax == 0 ? Math.Pow(10, -DecimalPlace) : Math.Abs(yMax);
        }
        wpfPlot.Plot.SetAxisLimits(yMin: yMin - diff * 0.1, yMax: yMax + diff * 0.1);
    }

    /// <summary>
    /// 特徴量の信号プロット
    /// </summary>
    SignalPlotXY? featuresSignalPlot;

    /// <summary>
    /// マウス位置線
    /// </summary>
    HLine? mouseLine;

    /// <summary>
    /// Y最小
    /// </summary>
    double yMin = 0;

    /// <summary>
    /// Y最大
    /// </summary>
    double yMax = 0;

    /// <summary>
    /// マウスが画面に入ってきたとき
    /// </summary>
    private void WpfPlot_MouseEnter(object sender, MouseEventArgs e)
    {
        // mouseLine is null when IsMouseLineVisible was false at every redraw so far, and then
        // entering the chart does nothing.
        if (mouseLine == null) return;
        mouseLine.IsVisible = true;
        wpfPlot.Refresh(lowQuality: false);
    }

    /// <summary>
    /// マウスが画面から出ていったとき
    /// </summary>
    private void WpfPlot_MouseLeave(object sender, MouseEventArgs e)
    {
        if (mouseLine == null) return;
        // Only hides the line; its Y stays as it was until the next move.
        mouseLine.IsVisible = false;
        wpfPlot.Refresh(lowQuality: false);
    }

    /// <summary>
    /// マウスが動いたとき（マウスが画面内にあるときのみ）
    /// </summary>
    private void wpfPlot_MouseMove(object sender, MouseEventArgs e)
    {
        // These checks match the conditions under which SetAxisLimits computed yMin and yMax, so
        // the clamp below uses bounds from the data.
        if (featuresSignalPlot == null) return;
        if (mouseLine == null) return;
        if (ItemsSource == null) return;
        if (ItemsSource.Any() == false) return;
        if (HiddenItemsSource == null) return;
        if (HiddenItemsSource.Any() == false) return;
        if(IsMouseLineVisible == false) return;

        var mouseCoordinates = wpfPlot.GetMouseCoordinates();
        // The line is clamped to the data extremes, not the padded axis limits: with yMin 1, yMax
        // 13 and the pointer at 15, it sits at 13.
        if (mouseCoordinates.y < yMin)
        {
            mouseLine.Y = yMin;
        }
        else if (mouseCoordinates.y > yMax)
        {
            mouseLine.Y = yMax;
        }
        else
        {
            mouseLine.Y = mouseCoordinates.y;
        }

        wpfPlot.Refresh(lowQuality: false);

        // The value is formatted with DecimalPlace digits in the current culture; with
        // DecimalPlace 2, 1234.567 shows as "1,234.57" under an English culture.
        ToolTipText = mouseLine.Y.ToString($"N{DecimalPlace}") ?? "";
    }
}
