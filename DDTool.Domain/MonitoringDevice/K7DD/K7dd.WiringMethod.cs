using DDTool.Domain.Measurement;

namespace DDTool.Domain.MonitoringDevice.K7DD
{
    public partial class K7dd
    {
        /// <summary>
        /// Which features the device gives (K7ddFeaturesSource). Also a basic setting of the device:
        /// keep one declaration when the settings land.
        /// </summary>
        public WiringMethods WiringMethod { get; set; } = WiringMethods.ThreePhaseThreeWire;
    }
}
