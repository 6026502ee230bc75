/*
 * Holds the state behind the logging charts: a logging flag, a device model, two feature series
 * items, two status series items and one update toggle for each kind of chart. The items carry the
 * data, alarm levels and view-area dates. After the items are filled, UpdateFeaturesCharts or
 * UpdateStatusChart re-announces them and flips the matching toggle. The two default-value methods
 * swap in fresh, empty items.
 */
using DDTool.Domain.Analysis;
using DDTool.Domain.MonitoringDevice;
using DDTool.Infrastructure.Utilities;
using System;
using System.Collections.Generic;

namespace DDTool.UI.Logging.Chart
{
    internal class LoggingChartViewModel : PropertyChangeNotifier
    {
        private bool isLogging;
        private Models deviceModel;
        private FeaturesChartItem features1 = new();
        private FeaturesChartItem features2 = new();
        private StatusChartItem status1 = new();
        private StatusChartItem status2 = new();
        /// <summary>
        /// The values of these toggles mean nothing. Each update flips one, so every call is a
        /// change.
        /// </summary>
        private bool dataUpdateToggleForFeatures;
        private bool dataUpdateToggleForStatus;

        public bool IsLogging
        {
            get => isLogging;
            set => SetProperty(ref isLogging, value);
        }
        public Models DeviceModel
        {
            get => deviceModel;
            set => SetProperty(ref deviceModel, value);
        }

        public bool DataUpdateToggleForFeatures
        {
            get => dataUpdateToggleForFeatures;
            set => SetProperty(ref dataUpdateToggleForFeatures, value);
        }

        public bool DataUpdateToggleForStatus
        {
            get => dataUpdateToggleForStatus;
            set => SetProperty(ref dataUpdateToggleForStatus, value);
        }

        public FeaturesChartItem Features1
        {
            get => features1;
            set => SetProperty(ref features1, value);
        }
        public FeaturesChartItem Features2
        {
            get => features2;
            set => SetProperty(ref features2, value);
        }
        public StatusChartItem Status1
        {
            get => status1;
            set => SetProperty(ref status1, value);
        }
        public StatusChartItem Status2
        {
            get => status2;
            set => SetProperty(ref status2, value);
        }

        /// <summary>
        /// Fresh items have null collections, null alarm levels and default dates. A FeaturesChart
        /// given these values draws neither data, alarm lines nor placeholder.
        /// </summary>
        internal void SetFeaturesDefaultValues()
        {
            Features1 = new FeaturesChartItem();
            Features2 = new FeaturesChartItem();
        }
        internal void SetStatusDefaultValues()
        {
            Status1 = new StatusChartItem();
            Status2 = new StatusChartItem();
        }
        /// <summary>
        /// The item properties are re-announced first and the toggle is flipped last, so anything
        /// reacting to the toggle sees the new item values. The flip makes the new value differ
        /// from the old one on every call, even when the same collections were filled in place.
        /// </summary>
        internal void UpdateFeaturesCharts()
        {
            Features1.RaisePropertyChanged(null);
            Features2.RaisePropertyChanged(null);
            DataUpdateToggleForFeatures = !DataUpdateToggleForFeatures;
        }
        /// <summary>
        /// Follows the same order for the status items and their own toggle.
        /// </summary>
        internal void UpdateStatusChart()
        {
            Status1.RaisePropertyChanged(null);
            Status2.RaisePropertyChanged(null);
            DataUpdateToggleForStatus = !DataUpdateToggleForStatus;
        }

        /// <summary>
        /// Values and TimeStamps pair by position; a FeaturesChart plots them only when both are
        /// non-empty and their counts are equal. Both alarm levels must be set and not NaN for
        /// either line to show.
        /// </summary>
        internal class FeaturesChartItem : PropertyChangeNotifier
        {
            private DateTime firstDateOfViewArea;
            private DateTime lastDateOfViewArea;
            private string name;
            private Features features;
            private ICollection<DateTime> timeStamps;
            private ICollection<double> values;
            private double? lowerAlarmLevel;
            private double? higherAlarmLevel;

            public DateTime FirstDateOfViewArea
            {
                get => firstDateOfViewArea;
                set => SetProperty(ref firstDateOfViewArea, value);
            }
            public DateTime LastDateOfViewArea
            {
                get => lastDateOfViewArea;
                set => SetProperty(ref lastDateOfViewArea, value);
            }
            public string Name
            {
                get => name;
                set => SetProperty(ref name, value);
            }
            public Features Features
            {
                get => features;
                set => SetProperty(ref features, value);
            }
            public ICollection<DateTime> TimeStamps
            {
                get => timeStamps;
                set => SetProperty(ref timeStamps, value);
            }
            public ICollection<double> Values
            {
                get => values;
                set => SetProperty(ref values, value);
            }
            public double? LowerAlarmLevel
            {
                get => lowerAlarmLevel;
                set => SetProperty(ref lowerAlarmLevel, value);
            }
            public double? HigherAlarmLevel
            {
                get => higherAlarmLevel;
                set => SetProperty(ref higherAlarmLevel, value);
            }
        }

        /// <summary>
        /// Same shape as FeaturesChartItem, but with integer values and without alarm levels or
        /// Features.
        /// </summary>
        internal class StatusChartItem : PropertyChangeNotifier
        {
            private DateTime firstDateOfViewArea;
            private DateTime lastDateOfViewArea;
            private string name;
            private ICollection<DateTime> timeStamps;
            private ICollection<int> values;

            public DateTime FirstDateOfViewArea
            {
                get => firstDateOfViewArea;
                set => SetProperty(ref firstDateOfViewArea, value);
            }
            public DateTime LastDateOfViewArea
            {
                get => lastDateOfViewArea;
                set => SetProperty(ref lastDateOfViewArea, value);
            }
            public string Name
            {
                get => name;
                set => SetProperty(ref name, value);
            }
            public ICollection<DateTime> TimeStamps
            {
                get => timeStamps;
                set => SetProperty(ref timeStamps, value);
            }
            public ICollection<int> Values
            {
                get => values;
                set => SetProperty(ref values, value);
            }
        }

    }
}
