using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DDTool.Domain.Analysis
{
    /// <summary>
    /// The two alarm levels of a feature and the range they may be set in. WarningLevel is the
    /// first level reached on the way from the normal state (警報), CriticalLevel the second (異常).
    /// Changes are notified, so a chart showing the levels follows an edit.
    /// </summary>
    public class AlarmThresholds : INotifyPropertyChanged
    {
        private double warningLevel;
        private double criticalLevel;
        private double min;
        private double max;

        /// <summary>
        /// For the project file.
        /// </summary>
        public AlarmThresholds()
        {
        }

        public AlarmThresholds(double warningLevel, double criticalLevel, double min, double max)
        {
            this.warningLevel = warningLevel;
            this.criticalLevel = criticalLevel;
            this.min = min;
            this.max = max;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public double WarningLevel
        {
            get => warningLevel;
            set => SetProperty(ref warningLevel, value);
        }

        public double CriticalLevel
        {
            get => criticalLevel;
            set => SetProperty(ref criticalLevel, value);
        }

        public double Min
        {
            get => min;
            set => SetProperty(ref min, value);
        }

        public double Max
        {
            get => max;
            set => SetProperty(ref max, value);
        }

        private void SetProperty(ref double field, double value, [CallerMemberName] string? propertyName = null)
        {
            if (field == value) { return; }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
