using System.Windows;
using System.Windows.Controls;

namespace DDTool.UI.Settings.BasicSettings
{
    /// <summary>
    /// ReferenceResistanceSettingsK7TMView.xaml の相互作用ロジック
    /// </summary>
    public partial class ReferenceResistanceSettingsK7TMView : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReferenceResistanceSettingsK7TMView()
        {
            InitializeComponent();
            // All four charts share one handler, so a change on any chart goes through the same
            // routing.
            this.featuresChart1.AxisLimitsChanged += OnAxisLimitsChanged;
            this.otherChart1.AxisLimitsChanged += OnAxisLimitsChanged;
            this.featuresChart2.AxisLimitsChanged += OnAxisLimitsChanged;
            this.otherChart2.AxisLimitsChanged += OnAxisLimitsChanged;
        }

        /// <summary>
        /// 軸の制限目盛が変更されたと
        /// </summary>
        private void OnAxisLimitsChanged(object? sender, ScottPlot.AxisLimits e)
        {
            // Without a sender there is no way to tell which chart changed, so the event is
            // ignored.
            if (sender == null) return;

            // Every chart but the one that raised the event gets the new X limits. The
            // WithoutEvent call sets them without raising AxisLimitsChanged again.
            if (sender != this.featuresChart1) featuresChart1.SetAxisLimitsXWithoutEvent(e);
            if (sender != this.otherChart1) otherChart1.SetAxisLimitsXWithoutEvent(e);
            if (sender != this.featuresChart2) featuresChart2.SetAxisLimitsXWithoutEvent(e);
            if (sender != this.otherChart2) otherChart2.SetAxisLimitsXWithoutEvent(e);
        }

        /// <summary>
        /// Viewの初期化後の処理
        /// </summary>
        private void View_Loaded(object sender, RoutedEventArgs e)
        {
            // The load step runs only when the DataContext is this view's view model. Any other
            // DataContext is skipped.
            if (DataContext is ReferenceResistanceSettingsK7TMViewModel vm)
            {
                vm.OnLoaded();
            }
        }
    }
}
