using DDTool.Domain.Communication.K6PM;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    /// <summary>
    /// A caution and a warning threshold as raw device temperatures, in tenths of a degree of the
    /// device's temperature unit.
    /// </summary>
    public class Threshold
    {
        public short Warning { get; set; }

        public short Caution { get; set; }

        public string WarningDispValue => K6pmConstants.CnvTempToDispValue(Warning);

        public string CautionDispValue => K6pmConstants.CnvTempToDispValue(Caution);
    }
}
