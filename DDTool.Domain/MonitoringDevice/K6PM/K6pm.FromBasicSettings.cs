// Stand-in, only so that this branch builds on its own: these types and members belong to the basic
// settings issue (K6PM sensor data, temperature unit). Delete this file when that issue is merged.

namespace DDTool.Domain.Common
{
    public enum TemperatureUnitRange
    {
        Celsius,
        Fahrenheit,
    }
}

namespace DDTool.Domain.MonitoringDevice.K6PM
{
    public partial class K6pm
    {
        public string CurrentSensorNo { get; set; } = "1";

        public int CurrentSensorNoInt => int.Parse(CurrentSensorNo);
    }
}
