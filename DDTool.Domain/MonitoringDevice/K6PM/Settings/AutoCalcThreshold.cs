using DDTool.Domain.Common;

namespace DDTool.Domain.MonitoringDevice.K6PM.Settings
{
    /// <summary>
    /// Computes K6PM thresholds from the highest ambient temperature expected. Every temperature is
    /// in degrees of the unit given; results are rounded to 0.1 and kept within 0.0 to 999.9.
    /// <para>A segment runs (segment maximum − internal maximum) above the temperature inside the
    /// panel, so at the ambient temperature it is expected at ambient + that rise. Caution is that
    /// expected temperature plus 10 °C (18 °F), warning plus 20 °C (36 °F); the difference thresholds
    /// are the rise plus the same margins. The whole sensor's thresholds are the ambient temperature
    /// plus the same margins.</para>
    /// </summary>
    public class AutoCalcThreshold
    {
        private const double CautionMarginCelsius = 10.0;

        private const double WarningMarginCelsius = 20.0;

        private const double MaxThreshold = 999.9;

        private readonly double cautionMargin;

        private readonly double warningMargin;

        public AutoCalcThreshold(TemperatureUnitRange unit)
        {
            // A difference of 1 °C is 1.8 °F.
            var scale = unit == TemperatureUnitRange.Celsius ? 1.0 : 1.8;
            cautionMargin = CautionMarginCelsius * scale;
            warningMargin = WarningMarginCelsius * scale;
        }

        public void CalcSeg(double ambient, double segMaxTemp, double internalMaxTemp, out double caution, out double warning, out double diffCaution, out double diffWarning)
        {
            var rise = Math.Max(segMaxTemp - internalMaxTemp, 0.0);
            caution = Limit(ambient + rise + cautionMargin);
            warning = Limit(ambient + rise + warningMargin);
            diffCaution = Limit(rise + cautionMargin);
            diffWarning = Limit(rise + warningMargin);
        }

        public void CalcSensor(double ambient, out double caution, out double warning)
        {
            caution = Limit(ambient + cautionMargin);
            warning = Limit(ambient + warningMargin);
        }

        private static double Limit(double value) => Math.Clamp(Math.Round(value, 1), 0.0, MaxThreshold);
    }
}
