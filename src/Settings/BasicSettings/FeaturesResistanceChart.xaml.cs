using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using ScottPlot;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// A series of measured values, one a second, with an optional reference line. The charts of a
    /// page keep the same X range through AxisLimitsChanged and SetAxisLimitsXWithoutEvent.
    /// </summary>
    public partial class FeaturesResistanceChart : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(List<double>), typeof(FeaturesResistanceChart), new PropertyMetadata(null, OnDataChanged));

        /// <summary>
        /// NaN: no reference line.
        /// </summary>
        public static readonly DependencyProperty ReferenceValueProperty =
            DependencyProperty.Register(nameof(ReferenceValue), typeof(double), typeof(FeaturesResistanceChart), new PropertyMetadata(double.NaN, OnDataChanged));

        public List<double>? ItemsSource
        {
            get => (List<double>?)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public double ReferenceValue
        {
            get => (double)GetValue(ReferenceValueProperty);
            set => SetValue(ReferenceValueProperty, value);
        }

        /// <summary>
        /// Raised with this chart as sender when the user pans or zooms it.
        /// </summary>
        public event EventHandler<AxisLimits>? AxisLimitsChanged;

        public FeaturesResistanceChart()
        {
            InitializeComponent();
            wpfPlot.AxesChanged += (s, e) => AxisLimitsChanged?.Invoke(this, wpfPlot.Plot.GetAxisLimits());
        }

        /// <summary>
        /// Sets the X range without raising AxisLimitsChanged, so linked charts do not echo it.
        /// </summary>
        internal void SetAxisLimitsXWithoutEvent(AxisLimits newAxisLimits)
        {
            wpfPlot.Configuration.AxesChangedEventEnabled = false;
            wpfPlot.Plot.SetAxisLimitsX(newAxisLimits.XMin, newAxisLimits.XMax);
            wpfPlot.Render();
            wpfPlot.Configuration.AxesChangedEventEnabled = true;
        }

        private static void OnDataChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FeaturesResistanceChart chart) { return; }
            var plot = chart.wpfPlot.Plot;
            plot.Clear();
            var values = chart.ItemsSource ?? [];
            if (values.Count > 0)
            {
                plot.AddScatter(Enumerable.Range(0, values.Count).Select(i => (double)i).ToArray(), values.ToArray(), Color.SteelBlue, lineWidth: 2, markerSize: 4);
            }
            if (!double.IsNaN(chart.ReferenceValue))
            {
                plot.AddHorizontalLine(chart.ReferenceValue, Color.ForestGreen, width: 2);
            }
            plot.AxisAuto();
            chart.wpfPlot.Refresh();
        }
    }
}
