/*
 * Draws a list of measured samples on a ScottPlot chart inside a WPF control and highlights the
 * parts chosen by a trigger rule: gray for the delay after a trigger, blue for the measured part.
 * Changing any trigger setting through its dependency property calls RedrawAll. RedrawAll removes
 * what the control drew before, draws the whole series, scans the samples for triggers and writes
 * the results back to DelayedIndexes, MeasuredIndexes, MeasuredCountsOnLevel, MeasuredMax and
 * MeasuredMin. When IsForOtherFeatures is set, RedrawAllForOtherFeatures runs instead and rebuilds
 * the segments from those index lists without scanning. The plottables list is shared by all
 * redraws: it tracks what to remove, and when it is empty the next draw auto-fits the axes.
 */
using DDTool.Domain.MonitoringDevice;
using ScottPlot;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
	/// <summary>
	/// TriggerChart.xaml の相互作用ロジック
	/// </summary>
	public partial class TriggerChart : UserControl
	{
		/// <summary>
		/// Used to hide tick marks and the figure background.
		/// </summary>
		private static readonly Color transparent =
			ColorTranslator.FromHtml("#00000000");
		private static readonly Color graphColor1_White =
			ColorTranslator.FromHtml("#FFE3E4E6");
		private static readonly Color graphGridLine_Gray =
			ColorTranslator.FromHtml("#FF505053");
		private static readonly Color graphBack_DarkGray =
			ColorTranslator.FromHtml("#FF262729");
		private static readonly Color frameGray =
			ColorTranslator.FromHtml("#FF949495");
		private static readonly Color measuredBlue =
			ColorTranslator.FromHtml("#FF73B9FC");
		private static readonly Color graphLegendDark =
			ColorTranslator.FromHtml("#FF5F646B");
		private static readonly Color triggerLevelGreen =
			ColorTranslator.FromHtml("#FF3EB200");

		/// <summary>
		/// Every item this control adds to the plot, so a redraw can remove only those. An empty
		/// list marks the next redraw as the first one, which auto-fits the axes instead of keeping
		/// the previous limits.
		/// </summary>
		private readonly List<IPlottable> plottables = new List<IPlottable>();

		/// <summary>
		/// デバイス参照用のチャートフラグ
		/// </summary>
		public bool IsForOtherFeatures { get; set; } = false;

		/// <summary>
		/// Read each time the context menu is built on right click, so a change takes effect at the
		/// next right click.
		/// </summary>
		public string ZoomToFitDataText { get; set; } = "Zoom to fit data";

		/// <summary>
		/// Sets the decimals for Y tick labels, the MeasuredMax and MeasuredMin strings, and the
		/// rounding of a dragged trigger level. It has no change callback, so other charts pick up
		/// a new value only at their next render or redraw.
		/// </summary>
		public int DecimalPlace
		{
			get { return (int)GetValue(DecimalPlaceProperty); }
			set { SetValue(DecimalPlaceProperty, value); }
		}

		public static readonly DependencyProperty DecimalPlaceProperty =
			DependencyProperty.Register("DecimalPlace", typeof(int), typeof(TriggerChart),
			new PropertyMetadata(0));

		/// <summary>
		/// Per-sample trigger input used in SystemTriggerInput mode, where 0 and 1 mark the levels.
		/// It must have the same count as ItemsSource, or RedrawAll returns before changing
		/// anything.
		/// </summary>
		public List<int> OuterTriggerSignal
		{
			get { return (List<int>)GetValue(OuterTriggerSignalProperty); }
			set { SetValue(OuterTriggerSignalProperty, value); }
		}
		/// <summary>
		/// システムトリガー入力最新値
		/// </summary>
		public static readonly DependencyProperty OuterTriggerSignalProperty =
			DependencyProperty.Register("OuterTriggerSignal", typeof(List<int>), typeof(TriggerChart)
			, new PropertyMetadata(null));

		/// <summary>
		/// 計測データのリスト(Volt or mA)
		/// </summary>
		public List<double> ItemsSource
		{
			get { return (List<double>)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
		/// <summary>
		/// ItemsSource依存プロパティ
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty =
			DependencyProperty.Register("ItemsSource", typeof(List<double>), typeof(TriggerChart),
			new PropertyMetadata(null, OnItemsSourceChanged));

		/// <summary>
		/// A null list is ignored and the old drawing stays. An empty list wipes the whole plot and
		/// empties plottables, so the next non-empty list counts as a first draw. Every non-null
		/// list ends with AxisAuto, so new data is always fitted to view, even though RedrawAll
		/// restores the old limits.
		/// </summary>
		private static void OnItemsSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null) { return; }
			if (!itemsSource.Any())
			{
				chart.wpfPlot.Plot.Clear();
				chart.plottables.Clear();
			}
			else
			{
				chart.RedrawAll(itemsSource);
			}
			chart.wpfPlot.Plot.AxisAuto();
			chart.wpfPlot.Refresh(false);
		}

		/// <summary>
		/// Milliseconds per sample; each X value is index * SamplingInterval / 1000 seconds. For
		/// example, index 20 at 50 ms gives 1.0 s.
		/// </summary>
		public int SamplingInterval
		{
			get { return (int)GetValue(SamplingIntervalProperty); }
			set { SetValue(SamplingIntervalProperty, value); }
		}
		/// <summary>
		/// ChartPointのX値計算に必要
		/// </summary>
		public static readonly DependencyProperty SamplingIntervalProperty =
			DependencyProperty.Register("SamplingInterval", typeof(int), typeof(TriggerChart),
				new PropertyMetadata(50));

		public TriggerModes TriggerMode
		{
			get { return (TriggerModes)GetValue(TriggerModeProperty); }
			set { SetValue(TriggerModeProperty, value); }
		}

		public static readonly DependencyProperty TriggerModeProperty =
			DependencyProperty.Register("TriggerMode", typeof(TriggerModes), typeof(TriggerChart),
				new PropertyMetadata(TriggerModes.LevelItself, OnTriggerModeChanged));

		/// <summary>
		/// Setting callbacks like this one skip null or empty data. They redraw through RedrawAll,
		/// which keeps the user's current zoom unless nothing was drawn before.
		/// </summary>
		private static void OnTriggerModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		public TriggerClassifications TriggerClassification
		{
			get { return (TriggerClassifications)GetValue(TriggerClassificationProperty); }
			set { SetValue(TriggerClassificationProperty, value); }
		}
		/// <summary>
		/// トリガー方向
		/// </summary>
		public static readonly DependencyProperty TriggerClassificationProperty =
			DependencyProperty.Register("TriggerClassification", typeof(TriggerClassifications), typeof(TriggerChart),
				new PropertyMetadata(TriggerClassifications.RisingEdge, OnTriggerClassificationChanged));

		private static void OnTriggerClassificationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		public double TriggerLevel
		{
			get { return (double)GetValue(TriggerLevelProperty); }
			set { SetValue(TriggerLevelProperty, value); }
		}
		/// <summary>
		/// トリガーレベルライン位置(水平ライン位置)
		/// </summary>
		public static readonly DependencyProperty TriggerLevelProperty =
			DependencyProperty.Register("TriggerLevel", typeof(double), typeof(TriggerChart),
				new PropertyMetadata(0d, OnTriggerLevelChanged));

		private static void OnTriggerLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// Number of samples after a trigger that are drawn gray before the measured part starts.
		/// </summary>
		public int DelayCount
		{
			get { return (int)GetValue(DelayCountProperty); }
			set { SetValue(DelayCountProperty, value); }
		}
		/// <summary>
		/// 立ち上がり、立下り方向を判定するトリガー以下カウント(ラインを最初に超えるまで
		/// 前方確認する回数(トリガー値をまたいで振動波形をとらないための機構))
		/// </summary>
		public static readonly DependencyProperty DelayCountProperty =
			DependencyProperty.Register("DelayCount", typeof(int), typeof(TriggerChart),
				new PropertyMetadata(0, OnDelayCountChanged));

		private static void OnDelayCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// Length in samples of the measured part for the edge classifications. EqualOrAbove
		/// ignores it, because its measured part runs until the level or signal drops.
		/// </summary>
		public int MeasureCount
		{
			get { return (int)GetValue(MeasureCountProperty); }
			set { SetValue(MeasureCountProperty, value); }
		}
		/// <summary>
		/// トリガー状態を継続するカウント(Equal or Aboveまたは、Equal or Belowを継続カウント、1000の場合、50msで50秒)
		/// </summary>
		public static readonly DependencyProperty MeasureCountProperty =
			DependencyProperty.Register("MeasureCount", typeof(int), typeof(TriggerChart),
				new PropertyMetadata(1, OnMeasureCountChanged));

		private static void OnMeasureCountChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// In EqualOrAbove with LevelItself, the measured part ends at the first sample below
		/// TriggerLevel - Hysteresis. With level 5 and hysteresis 0.5, a sample of 4.6 continues it
		/// and 4.4 ends it.
		/// </summary>
		public double Hysteresis
		{
			get { return (double)GetValue(HysteresisProperty); }
			set { SetValue(HysteresisProperty, value); }
		}
		/// <summary>
		/// インピーダンス回路(トリガー解除値)(AboveAndBelow)に使用(EqualOrAbiveでチャタリング防止にも使用可)
		/// </summary>
		public static readonly DependencyProperty HysteresisProperty =
			DependencyProperty.Register("Hysteresis", typeof(double), typeof(TriggerChart),
				new PropertyMetadata(0d, OnHysteresisChanged));

		private static void OnHysteresisChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0) { return; }
			chart.RedrawAll(itemsSource);
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// Output: the largest value of all blue segments, formatted with DecimalPlace. It is an
		/// empty string when nothing is measured.
		/// </summary>
		public string MeasuredMax
		{
			get { return (string)GetValue(MeasuredMaxProperty); }
			set { SetValue(MeasuredMaxProperty, value); }
		}
		public static readonly DependencyProperty MeasuredMaxProperty =
			DependencyProperty.Register("MeasuredMax", typeof(string), typeof(TriggerChart),
			new PropertyMetadata(string.Empty));

		public string MeasuredMin
		{
			get { return (string)GetValue(MeasuredMinProperty); }
			set { SetValue(MeasuredMinProperty, value); }
		}
		public static readonly DependencyProperty MeasuredMinProperty =
			DependencyProperty.Register("MeasuredMin", typeof(string), typeof(TriggerChart),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// Written by RedrawAll with the start index of each trigger that got a delay, and read by
		/// RedrawAllForOtherFeatures.
		/// </summary>
		public List<int> DelayedIndexes
		{
			get { return (List<int>)GetValue(DelayedIndexesProperty); }
			set { SetValue(DelayedIndexesProperty, value); }
		}
		public static readonly DependencyProperty DelayedIndexesProperty =
			DependencyProperty.Register("DelayedIndexes", typeof(List<int>), typeof(TriggerChart),
			new PropertyMetadata(new List<int>()));

		public List<int> MeasuredIndexes
		{
			get { return (List<int>)GetValue(MeasuredIndexesProperty); }
			set { SetValue(MeasuredIndexesProperty, value); }
		}
		public static readonly DependencyProperty MeasuredIndexesProperty =
			DependencyProperty.Register("MeasuredIndexes", typeof(List<int>), typeof(TriggerChart),
			new PropertyMetadata(new List<int>(), OnMeasuredIndexesChanged));

		/// <summary>
		/// Only charts with IsForOtherFeatures redraw here. This stops a main chart's own
		/// write-back at the end of RedrawAll from starting a second redraw. RedrawAll assigns a
		/// new list each time, so the reference changes and this callback fires.
		/// </summary>
		private static void OnMeasuredIndexesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0 || !chart.IsForOtherFeatures) { return; }
			chart.RedrawAllForOtherFeatures(itemsSource);
			chart.wpfPlot.Refresh();
		}

		public List<int> MeasuredCountsOnLevel
		{
			get { return (List<int>)GetValue(MeasuredCountsOnLevelProperty); }
			set { SetValue(MeasuredCountsOnLevelProperty, value); }
		}
		public static readonly DependencyProperty MeasuredCountsOnLevelProperty =
			DependencyProperty.Register("MeasuredCountsOnLevel", typeof(List<int>), typeof(TriggerChart),
			new PropertyMetadata(new List<int>(), OnMeasuredCountsOnLevelChanged));

		/// <summary>
		/// The two index lists raise separate callbacks. If they are set one after the other, the
		/// first redraw can see lists of different lengths, and RedrawAllForOtherFeatures then
		/// takes its non-EqualOrAbove branch.
		/// </summary>
		private static void OnMeasuredCountsOnLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			var chart = obj as TriggerChart;
			var itemsSource = chart?.ItemsSource;
			if (chart is null || itemsSource is null || itemsSource.Count == 0 || !chart.IsForOtherFeatures) { return; }
			chart.RedrawAllForOtherFeatures(itemsSource);
			chart.wpfPlot.Refresh();
		}

		/// <summary>
		/// While true, a drag of the trigger line is undone instead of changing TriggerLevel.
		/// </summary>
		public bool IsProtected
		{
			get { return (bool)GetValue(IsProtectedProperty); }
			set { SetValue(IsProtectedProperty, value); }
		}
		/// <summary>
		/// 送信中は編集不可にする
		/// </summary>
		public static readonly DependencyProperty IsProtectedProperty =
			DependencyProperty.Register("IsProtected", typeof(bool), typeof(TriggerChart)
			, new PropertyMetadata(false));

		/// <summary>
		/// TriggerLevelDraggedOnProtected fires once after a blocked drag ends. AxisLimitsChanged
		/// forwards user axis changes while data is shown.
		/// </summary>
		public event EventHandler TriggerLevelDraggedOnProtected;
		public event EventHandler<AxisLimits> AxisLimitsChanged;

		//送信中トリガーレベルライン変更防止用タイマー
		private System.Timers.Timer protectionResolveTimer;

		/// <summary>
		/// InitializeComponent must run first because it creates wpfPlot. The AxesChanged handler
		/// reports limits only when ItemsSource has data, so pans on an empty chart are not
		/// forwarded.
		/// </summary>
		public TriggerChart()
		{
			InitializeComponent();
			InitializeChart(wpfPlot);
			wpfPlot.Refresh(lowQuality: false);
			wpfPlot.AxesChanged += (s, e) =>
			{
				if (ItemsSource?.Any() == true)
				{
					AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
				}
			};
		}
		/// <summary>
		/// グラフの設定値変更についてのイベント発火を有効にするかのフラグを一時的に変更し、
		/// 指定したAxisLimit値に変更する
		/// </summary>
		internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
		{
			// Axis events stay off through the render, so this call itself raises no
			// AxisLimitsChanged. Only X limits change; the Y range is left as it is.
			wpfPlot.Configuration.AxesChangedEventEnabled = false;
			wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
			wpfPlot.Render();
			wpfPlot.Configuration.AxesChangedEventEnabled = true;
		}

		/// <summary>
		/// Turns off the benchmark toggle, middle-drag zoom and wheel zoom, and replaces the
		/// default right-click menu. It hides axis lines and tick marks. Y labels read DecimalPlace
		/// at render time, and X labels show seconds with two decimals, so 1.5 becomes "1.50s".
		/// </summary>
		private void InitializeChart(WpfPlot plt)
		{
			plt.Configuration.DoubleClickBenchmark = false;
			plt.Configuration.MiddleClickDragZoom = false;
			plt.Configuration.ScrollWheelZoom = false;
			// The default handler is removed first so only the custom menu opens.
			plt.RightClicked -= plt.DefaultRightClickEvent;
			plt.RightClicked += (s, e) =>
			{
				// A new one-item menu is built on each right click; its item fits the axes to all
				// data and renders at full quality.
				MenuItem zoomToFitMenuItem = new MenuItem() { Header = ZoomToFitDataText };
				zoomToFitMenuItem.Click += (d, f) =>
				{
					plt.Plot.AxisAuto();
					plt.Refresh(false);
				};
				ContextMenu contextMenu = new ContextMenu();
				contextMenu.Items.Add(zoomToFitMenuItem);
				contextMenu.IsOpen = true;
			};

			plt.Plot.YAxis.Line(false);
			plt.Plot.YAxis2.Line(false);
			plt.Plot.YAxis.MajorGrid(true, lineWidth: 0.1f);
			plt.Plot.YAxis.MinorGrid(false);
			plt.Plot.YAxis.TickMarkDirection(outward: false);
			plt.Plot.YAxis.TickMarkColor(transparent);
			plt.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");
			plt.Plot.YAxis.TickLabelStyle(frameGray, "Meiryo UI", 20);

			plt.Plot.XAxis.Line(false);
			plt.Plot.XAxis2.Line(false);
			plt.Plot.XAxis.MajorGrid(true, lineWidth: 0.1f);
			plt.Plot.XAxis.MinorGrid(false);
			plt.Plot.XAxis.TickMarkDirection(outward: false);
			plt.Plot.XAxis.TickMarkColor(transparent);
			plt.Plot.XAxis.TickLabelFormat(d => $"{d.ToString("N2")}s");
			plt.Plot.XAxis.TickLabelStyle(frameGray, "Meiryo UI", 20);

			// Fixed axis sizes keep the data area from shifting when tick label widths change.
			plt.Plot.YAxis.Layout(padding: 0, minimumSize: 80, maximumSize: 80);
			plt.Plot.XAxis.Layout(padding: 0, minimumSize: 40, maximumSize: 40);
			plt.Plot.XAxis2.Layout(padding: 0, minimumSize: 10, maximumSize: 10);

			plt.Plot.Style(figureBackground: transparent, dataBackground: graphBack_DarkGray, grid: graphGridLine_Gray, axisLabel: graphColor1_White);
		}

		/// <summary>
		/// Scans the samples once from left to right. At each trigger it collects an optional gray
		/// delay run and then a blue measured run. The scan goes on after the end of that run, so
		/// runs found in one scan never overlap. The scan's results are written to the output
		/// properties before the segments are added to the plot.
		/// </summary>
		private void RedrawAll(List<double> itemsSource)
		{
			if (IsForOtherFeatures)
			{
				RedrawAllForOtherFeatures(itemsSource);
				return;
			}
			if (TriggerMode == TriggerModes.SystemTriggerInput)
			{
				// A missing or mismatched signal list returns before anything is removed, so the
				// previous drawing and outputs stay. Mode None returns the same way.
				if (OuterTriggerSignal is null || OuterTriggerSignal.Count != itemsSource.Count) { return; }
			}
			if (TriggerMode == TriggerModes.None) { return; }

			// True after construction or after an empty ItemsSource cleared the plot.
			bool IsFirst = false;
			if (!plottables.Any())
			{
				IsFirst = true;
			}
			// Limits are taken before anything is removed, so the user's zoom and pan can be
			// restored at the end.
			var prevRange = wpfPlot.Plot.GetAxisLimits();

			foreach (var plt in plottables)
			{
				wpfPlot.Plot.Remove(plt);
			}
			plottables.Clear();
			wpfPlot.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");

			// The full series is added first, so segments added later are drawn on top of it.
			DrawNotMeasuredPlot(itemsSource);
			if (TriggerMode == TriggerModes.LevelItself)
			{
				// Only LevelItself has a level line; in SystemTriggerInput the trigger comes from
				// OuterTriggerSignal.
				DrawTriggerLevelLine();
			}

			// One inner list per trigger, in the order found. A measured entry can be removed
			// again, so the lists need not line up by position.
			var delayedXs = new List<List<double>>();
			var delayedYs = new List<List<double>>();
			var measuredXs = new List<List<double>>();
			var measuredYs = new List<List<double>>();
			var delayedIndexexesForOutput = new List<int>();
			var measuredIndexesForOutput = new List<int>();
			var measuredCountsOnLevelForOutput = new List<int>();

			//通り過ぎトリガー値にならずにループが終了する条件
			var measueCheck = true;
			for (int i = 0; i < itemsSource.Count; i++)
			{
				if (TriggerMode == TriggerModes.LevelItself)
				{
					if (TriggerClassification == TriggerClassifications.RisingEdge)
					{
						// A rising trigger is a previous sample below the level and a current one
						// at or above it. Pairs where either value is exactly 0 are skipped. With
						// level 2, 1.5 then 2.0 triggers, but 0 then 2.5 does not.
						if (i == 0 || (i >= 1 && (itemsSource[i] == 0 || itemsSource[i - 1] == 0)) || !(i >= 1 && itemsSource[i] >= TriggerLevel && itemsSource[i - 1] < TriggerLevel)) { continue; }
					}
					else if (TriggerClassification == TriggerClassifications.FallingEdge)
					{
						// The mirror of the rising case: previous above the level, current at or
						// below it. With level 2, 3 then 2 triggers.
						if (i == 0 || (i >= 1 && (itemsSource[i] == 0 || itemsSource[i - 1] == 0)) || !(i >= 1 && itemsSource[i] <= TriggerLevel && itemsSource[i - 1] > TriggerLevel)) { continue; }
					}
					else if (TriggerClassification == TriggerClassifications.EqualOrAbove)
					{
						// If the very first sample is already at or above the level, it is skipped
						// and measueCheck is cleared for the rest of the scan. This turns off the
						// delay for every later trigger.
						if (i == 0 && itemsSource[i] >= TriggerLevel)
						{
							measueCheck = false;
							continue;
						}
						else if (i >= 1 && itemsSource[i] == 0)
						{
							continue;
						}
						else if (itemsSource[i] < TriggerLevel)
						{
							continue;
						}
					}
				}
				else if (TriggerMode == TriggerModes.SystemTriggerInput)
				{
					if (TriggerClassification == TriggerClassifications.RisingEdge)
					{
						// Triggers where the signal goes from 0 to 1.
						if (i == 0 || i < 1 || OuterTriggerSignal[i] != 1 || OuterTriggerSignal[i - 1] != 0) { continue; }
					}
					else if (TriggerClassification == TriggerClassifications.FallingEdge)
					{
						// Triggers where the signal goes from 1 to 0.
						if (i == 0 || i < 1 || OuterTriggerSignal[i] != 0 || OuterTriggerSignal[i - 1] != 1) { continue; }
					}
					else if (TriggerClassification == TriggerClassifications.EqualOrAbove)
					{
						// A signal already high at index 0 clears measueCheck like the level case.
						// After that, any non-zero signal starts a section.
						if (i == 0 && OuterTriggerSignal[i] == 1)
						{
							measueCheck = false;
							continue;
						}
						else if (OuterTriggerSignal[i] == 0)
						{
							continue;
						}
					}
				}

				// A delay entry is added for every trigger even when no delay applies; empty ones
				// are skipped when drawing.
				delayedXs.Add(new List<double>());
				delayedYs.Add(new List<double>());
				// After the delay block, j is the first measured index: i when there is no delay,
				// otherwise i + DelayCount, cut at the data end.
				var j = i;
				// The delay applies to edges whenever DelayCount is non-zero, and to EqualOrAbove
				// only while measueCheck is still true. With a trigger at 10 and DelayCount 3,
				// gray covers 10 to 12 and measuring starts at 13.
				if ((DelayCount != 0 && (TriggerClassification == TriggerClassifications.RisingEdge || TriggerClassification == TriggerClassifications.FallingEdge)) || (DelayCount != 0 && TriggerClassification == TriggerClassifications.EqualOrAbove && measueCheck))
				{
					// Only triggers that get a delay are recorded, so DelayedIndexes can be
					// shorter than MeasuredIndexes.
					delayedIndexexesForOutput.Add(j);
					for (; j < i + DelayCount; j++)
					{
						if (j >= itemsSource.Count) { break; }
						delayedXs.LastOrDefault()?.Add(j * SamplingInterval / 1000d);
						delayedYs.LastOrDefault()?.Add(itemsSource[j]);
					}
					// Adds the first measured sample to the gray run as well, so the gray and blue
					// lines join.
					if (MeasureCount != 0 && j < itemsSource.Count)
					{
						delayedXs.LastOrDefault()?.Add(j * SamplingInterval / 1000d);
						delayedYs.LastOrDefault()?.Add(itemsSource[j]);
					}
				}

				measuredXs.Add(new List<double>());
				measuredYs.Add(new List<double>());
				// Every trigger records its measured start here, including one whose blue segment
				// is later removed because it is empty. Such a trigger gets a count of 0.
				var k = j;
				measuredIndexesForOutput.Add(k);
				var measuredCountOnLevel = 0;
				if (TriggerClassification == TriggerClassifications.EqualOrAbove)
				{
					if (TriggerMode == TriggerModes.LevelItself)
					{
						// Runs until a sample falls below TriggerLevel - Hysteresis or the data
						// ends, counting the samples kept.
						for (; k < itemsSource.Count; k++)
						{
							if (itemsSource[k] < TriggerLevel - Hysteresis)
							{
								// If the first sample checked is already below the release level,
								// the empty segment is dropped. This can happen when the delay
								// pushes j past the point where the signal fell.
								if (measuredXs.LastOrDefault()?.Any() == false || measuredYs.LastOrDefault()?.Any() == false)
								{
									measuredXs.RemoveAt(measuredXs.Count - 1);
									measuredYs.RemoveAt(measuredYs.Count - 1);
								}
								break;
							}
							measuredXs.LastOrDefault()?.Add(k * SamplingInterval / 1000d);
							measuredYs.LastOrDefault()?.Add(itemsSource[k]);
							measuredCountOnLevel++;
						}
					}
					else if (TriggerMode == TriggerModes.SystemTriggerInput)
					{
						// Measures for as long as the signal stays non-zero.
						for (; k < itemsSource.Count; k++)
						{
							if (OuterTriggerSignal[k] == 0) { break; }
							measuredXs.LastOrDefault()?.Add(k * SamplingInterval / 1000d);
							measuredYs.LastOrDefault()?.Add(itemsSource[k]);
							measuredCountOnLevel++;
						}
					}
				}
				else
				{
					// The edge cases take MeasureCount samples from j, cut at the data end. With j
					// 13 and MeasureCount 5, samples 13 to 17 are taken and k ends at 18.
					for (; k < j + MeasureCount; k++)
					{
						if (k >= itemsSource.Count) { break; }
						measuredXs.LastOrDefault()?.Add(k * SamplingInterval / 1000d);
						measuredYs.LastOrDefault()?.Add(itemsSource[k]);
					}
				}
				// This count stays 0 for every classification other than EqualOrAbove.
				measuredCountsOnLevelForOutput.Add(measuredCountOnLevel);
				// The scan continues just after the section, so sections never overlap. If k
				// equals i, for example with zero DelayCount and MeasureCount, the scan continues
				// at i + 1, so the loop still moves on.
				i = Math.Max(k, i + 1) - 1;//ループ変数
			}

			// New list instances make the dependency properties see a changed reference, so
			// bindings and callbacks are notified.
			DelayedIndexes = new(delayedIndexexesForOutput);
			MeasuredIndexes = new(measuredIndexesForOutput);
			MeasuredCountsOnLevel = new(measuredCountsOnLevelForOutput);

			// Gray segments are added before blue ones, so at the shared joining point the blue
			// line is drawn on top.
			for (int i = 0; i < delayedXs.Count; i++)
			{
				if (delayedXs[i].Any())
				{
					plottables.Add(wpfPlot.Plot.AddScatter(delayedXs[i].ToArray(), delayedYs[i].ToArray(), frameGray, lineWidth: 2, markerSize: 4));
				}
			}
			for (int i = 0; i < measuredXs.Count; i++)
			{
				if (measuredXs[i].Any())
				{
					plottables.Add(wpfPlot.Plot.AddScatter(measuredXs[i].ToArray(), measuredYs[i].ToArray(), measuredBlue, lineWidth: 2, markerSize: 4));
				}
			}

			// Combines the extremes of all blue segments. Segments [1.2, 3.4] and [2.0, 5.1] with
			// DecimalPlace 1 give "5.1" and "1.2".
			if (measuredYs.Any(ys => ys.Any()))
			{
				var max = measuredYs.Where(ys => ys.Any()).Select(ys => ys.Max());
				var min = measuredYs.Where(ys => ys.Any()).Select(ys => ys.Min());
				if (max is not null && min is not null && max.Any() && min.Any())
				{
					MeasuredMax = max.Max().ToString($"N{DecimalPlace}");
					MeasuredMin = min.Min().ToString($"N{DecimalPlace}");
				}
			}
			else
			{
				MeasuredMax = string.Empty;
				MeasuredMin = string.Empty;
			}

			// The first draw fits the data. Later redraws restore the earlier limits, so changing
			// a setting does not reset the zoom.
			if (IsFirst)
			{
				wpfPlot.Plot.AxisAuto();
			}
			else
			{
				wpfPlot.Plot.SetAxisLimits(prevRange);
			}
		}

		/// <summary>
		/// 概要チャート用
		/// </summary>
		/// <param name="itemsSource"></param>
		private void RedrawAllForOtherFeatures(List<double> itemsSource)
		{
			// Does not scan. It draws the full series, then rebuilds the segments from the index
			// lists that RedrawAll writes, and sets MeasuredMax and MeasuredMin from them. No
			// trigger line is drawn, so the level cannot be dragged here.
			bool IsFirst = false;
			if (!plottables.Any())
			{
				IsFirst = true;
			}
			var prevRange = wpfPlot.Plot.GetAxisLimits();

			foreach (var plt in plottables)
			{
				wpfPlot.Plot.Remove(plt);
			}
			plottables.Clear();
			wpfPlot.Plot.YAxis.TickLabelFormat(d => d.ToString($"N{DecimalPlace}") ?? "");

			DrawNotMeasuredPlot(itemsSource);

			var measuredYs = new List<List<double>>();
			// Each MeasuredIndexes entry pairs with the count at the same position, giving a blue
			// segment's start and length. With index 40, count 10 and 50 ms, the segment spans
			// 2.00 to 2.45 s.
			if (TriggerClassification == TriggerClassifications.EqualOrAbove
				&& MeasuredIndexes.Any()
				&& MeasuredIndexes.Count == MeasuredCountsOnLevel.Count)
			{
				for (int i = 0; i < MeasuredIndexes.Count; i++)
				{
					var index = MeasuredIndexes[i];
					var count = MeasuredCountsOnLevel[i];
					// Starts past the data are skipped. A start equal to the count gives length 0
					// and draws nothing.
					if (index > itemsSource.Count) { continue; }
					// Lengths are cut to fit the data: with 100 samples, index 95 and count 10
					// become 5 samples.
					if (index + count > itemsSource.Count)
					{
						count = itemsSource.Count - index;
					}

					var xs = Enumerable.Range(index, count).Select(x => x * SamplingInterval / 1000d);
					var ys = itemsSource.Skip(index).Take(count);
					if (xs.Any())
					{
						plottables.Add(wpfPlot.Plot.AddScatter(xs.ToArray(), ys.ToArray(), measuredBlue, lineWidth: 2, markerSize: 4));
						measuredYs.Add(ys.ToList());
					}
				}
			}
			else
			{
				// Draws gray runs of DelayCount samples. When there is room and any measured index
				// exists, one more sample is added so the run joins the blue segment, matching
				// RedrawAll.
				foreach (var delayedIndex in DelayedIndexes)
				{
					var count = DelayCount;
					if (delayedIndex > itemsSource.Count) { continue; }
					if (delayedIndex + count >= itemsSource.Count)
					{
						count = itemsSource.Count - delayedIndex;
					}
					else if (MeasuredIndexes.Any())
					{
						count += 1;
					}
					var xs = Enumerable.Range(delayedIndex, count).Select(x => x * SamplingInterval / 1000d);
					var ys = itemsSource.Skip(delayedIndex).Take(count);
					if (xs.Any())
					{
						plottables.Add(wpfPlot.Plot.AddScatter(xs.ToArray(), ys.ToArray(), frameGray, lineWidth: 2, markerSize: 4));
					}
				}
				// Draws blue runs of MeasureCount samples from each measured index, cut at the
				// data end.
				foreach (var measuredIndex in MeasuredIndexes)
				{
					var count = MeasureCount;
					if (measuredIndex > itemsSource.Count) { continue; }
					if (measuredIndex + count > itemsSource.Count)
					{
						count = itemsSource.Count - measuredIndex;
					}

					var xs = Enumerable.Range(measuredIndex, count).Select(x => x * SamplingInterval / 1000d);
					var ys = itemsSource.Skip(measuredIndex).Take(count);
					if (xs.Any())
					{
						plottables.Add(wpfPlot.Plot.AddScatter(xs.ToArray(), ys.ToArray(), measuredBlue, lineWidth: 2, markerSize: 4));
						measuredYs.Add(ys.ToList());
					}
				}
			}

			// Only non-empty segments were added to measuredYs here, so any entry means something
			// blue was drawn.
			if (measuredYs.Any())
			{
				var max = measuredYs.Where(ys => ys.Any()).Select(ys => ys.Max());
				var min = measuredYs.Where(ys => ys.Any()).Select(ys => ys.Min());
				if (max is not null && min is not null && max.Any() && min.Any())
				{
					MeasuredMax = max.Max().ToString($"N{DecimalPlace}");
					MeasuredMin = min.Min().ToString($"N{DecimalPlace}");
				}
			}
			else
			{
				MeasuredMax = string.Empty;
				MeasuredMin = string.Empty;
			}

			if (IsFirst)
			{
				wpfPlot.Plot.AxisAuto();
			}
			else
			{
				wpfPlot.Plot.SetAxisLimits(prevRange);
			}
		}

		/// <summary>
		/// Adds a draggable level line and records it in plottables so the next redraw removes it.
		/// When the drag is not protected, the clamped and rounded value is written to
		/// TriggerLevel. If the value changed, OnTriggerLevelChanged then redraws the chart at the
		/// new level.
		/// </summary>
		private void DrawTriggerLevelLine()
		{
			var triggerLine = wpfPlot.Plot.AddHorizontalLine(TriggerLevel, triggerLevelGreen, width: 3);
			triggerLine.PositionLabel = false;
			triggerLine.DragEnabled = true;
			triggerLine.Dragged += (s, e) =>
			{
				if (s is HLine hLine)
				{
					// While protected, each drag event puts the line back at TriggerLevel and
					// restarts a 100 ms one-shot timer.
					if (IsProtected)
					{
						//ドラッグ後だがキャンセルする
						hLine.Y = TriggerLevel;
						//連続ドラッグを検知
						if (protectionResolveTimer == null)
						{
							// The timer is created once per blocked drag and set back to null when
							// that drag ends.
							protectionResolveTimer = new System.Timers.Timer(100d);
							protectionResolveTimer.AutoReset = false;
							// Elapsed runs on a thread pool thread, so its work is sent back to
							// the UI thread through Dispatcher.
							protectionResolveTimer.Elapsed += (s, e) => Dispatcher.Invoke(() =>
							{
								// While the mouse is still captured inside the control, the drag
								// is taken as ongoing and the countdown restarts. Otherwise the
								// timer is disposed and the event fires once, about 100 ms after
								// release.
								if (IsMouseCaptureWithin)
								{
									protectionResolveTimer.Stop();
									protectionResolveTimer.Start();
								}
								else
								{
									//ドラッグが終了している場合、ドラッグ阻止表示を削除する
									protectionResolveTimer.Stop();
									protectionResolveTimer.Close();
									protectionResolveTimer = null;
									TriggerLevelDraggedOnProtected?.Invoke(this, EventArgs.Empty);
								}
							});
						}
						// Restarting on every drag event makes the countdown start from the latest
						// movement.
						protectionResolveTimer.Stop();
						protectionResolveTimer.Start();
						return;
					}
					//mVの最大32767?
					var value = hLine.Y;
					// Limits the level to ±32767 scaled by 10^-DecimalPlace, then rounds it to
					// DecimalPlace. With DecimalPlace 3, the limit is ±32.767 and 1.23456 becomes
					// 1.235.
					var mv = 32767 * Math.Pow(0.1, DecimalPlace);
					if (hLine.Y > mv)
					{
						value = mv;
					}
					else if (hLine.Y < -mv)
					{
						value = -mv;
					}
					TriggerLevel = Math.Round(value, DecimalPlace);
				}
			};
			plottables.Add(triggerLine);
		}

		/// <summary>
		/// Draws every sample in the dark legend color as the background series. Four samples at 50
		/// ms fall at 0, 0.05, 0.1 and 0.15 s.
		/// </summary>
		private void DrawNotMeasuredPlot(List<double> itemsSource)
		{
			var xs = Enumerable.Range(0, itemsSource.Count).Select(i => i * SamplingInterval / 1000d).ToArray();
			var ys = itemsSource.ToArray();
			plottables.Add(wpfPlot.Plot.AddScatter(xs, ys, graphLegendDark, lineWidth: 2, markerSize: 4));
		}
	}
}
