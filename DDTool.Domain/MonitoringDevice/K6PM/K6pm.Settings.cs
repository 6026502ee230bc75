using System.Xml.Serialization;
using DDTool.Domain.Common;
using DDTool.Domain.Communication.K6PM;
using DDTool.Domain.MonitoringDevice.K6PM.Settings;

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    /// <summary>
    /// The initial settings and the sensors. An enum setting's default is its first member.
    /// </summary>
    public partial class K6pm
    {
        /// <summary>
        /// The number of sensors a device serves, numbered from 1.
        /// </summary>
        public const int SensorCount = 8;

        public TemperatureUnitRange CurrentTemperatureUnit { get; set; }

        public PredictedArrivalTimeRange CurrentArrivalPrediction { get; set; }

        public AlarmLatchRange CurrentAlarmLatch { get; set; }

        public TransistorOutputTypeRange CurrentTransistorOutput { get; set; }

        public UseRunningTimeRange CurrentUseRunningTime { get; set; }

        public Tr3OutputModes Tr3OutputMode { get; set; }

        /// <summary>
        /// The TR3 output mode applies only when three transistor outputs are used.
        /// </summary>
        public bool Tr3OutputModeEnabled() => CurrentTransistorOutput == TransistorOutputTypeRange.ThreeOutputs;

        /// <summary>
        /// One entry per sensor, in sensor number order. An array, so that reading the project
        /// file replaces it instead of adding to it.
        /// </summary>
        public SensorInfo[] DeviceInfoList { get; set; } = Enumerable.Range(1, SensorCount).Select(no => new SensorInfo(no.ToString())).ToArray();

        /// <summary>
        /// The sensor the settings pages work on: "1" to SensorCount.
        /// </summary>
        [XmlIgnore]
        public string CurrentSensorNo { get; set; } = "1";

        public int CurrentSensorNoInt => int.Parse(CurrentSensorNo);

        public SensorInfo CurrentSensorInfo => DeviceInfoList.First(s => s.No == CurrentSensorNo);

        /// <summary>
        /// The numbers of the sensors found by the last sensor search that was taken over.
        /// </summary>
        public List<int> ListSensorSettingBasicCompleted { get; set; } = new();

        /// <summary>
        /// Takes over the valid sensors of a sensor search.
        /// </summary>
        public void RefleshSensorBasicSettingsStatus(IEnumerable<SensorStatus> statuses)
        {
            ListSensorSettingBasicCompleted = statuses.Where(s => s.IsValid).Select(s => int.Parse(s.SensorNo)).ToList();
        }

        /// <summary>
        /// Restores the initial settings; true when any of them changed.
        /// </summary>
        public bool SetDefaultValuesToInitialSettings()
        {
            var changed = CurrentTemperatureUnit != default || CurrentArrivalPrediction != default || CurrentAlarmLatch != default
                || CurrentTransistorOutput != default || CurrentUseRunningTime != default || Tr3OutputMode != default;
            CurrentTemperatureUnit = default;
            CurrentArrivalPrediction = default;
            CurrentAlarmLatch = default;
            CurrentTransistorOutput = default;
            CurrentUseRunningTime = default;
            Tr3OutputMode = default;
            return changed;
        }
    }
}
