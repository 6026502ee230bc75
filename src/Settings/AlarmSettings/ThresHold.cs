/*
 * Holds one sensor's displayed temperatures and its four alarm thresholds for binding. Each
 * threshold setter passes the text through GetThresHoldValid, which keeps the previous value when
 * the input is rejected and otherwise stores it with one decimal.
 */
using DDTool.Domain.Communication.K6PM;
using DDTool.Infrastructure.Utilities;
using System.Globalization;

namespace DDTool.UI.Settings.AlarmSettings
{
    public class ThresHold : PropertyChangeNotifier
    {
        private enum ThresHoldType
        {
            Temp,
            TempDif,
        }

        public string SensorID { get; set; }

        private string currentTemp = string.Empty;
        public string CurrentTemp { get => currentTemp; set => SetProperty(ref currentTemp, value); }

        private string maxTemp = string.Empty;
        public string MaxTemp { get => maxTemp; set => SetProperty(ref maxTemp, value); }

        private string tempCaution = string.Empty;
        /// <summary>
        /// A rejected entry keeps the old text; an accepted one is stored normalized, so "7" is
        /// stored as "7.0".
        /// </summary>
        public string TempCaution { get => tempCaution; set { if (tempCaution != value) { var newValue = GetThresHoldValid(this.tempCaution, value, ThresHoldType.Temp); SetProperty(ref tempCaution, newValue); } } }

        private string tempWarning = string.Empty;
        public string TempWarning { get => tempWarning; set { if (tempWarning != value) { var newValue = GetThresHoldValid(this.tempWarning, value, ThresHoldType.Temp); SetProperty(ref tempWarning, newValue); } } }

        private string tempDiffCaution = string.Empty;
        public string TempDiffCaution { get => tempDiffCaution; set { if (tempDiffCaution != value) { var newValue = GetThresHoldValid(this.tempDiffCaution, value, ThresHoldType.TempDif); SetProperty(ref tempDiffCaution, newValue); } } }

        private string tempDiffWarning = string.Empty;
        public string TempDiffWarning { get => tempDiffWarning; set { if (tempDiffWarning != value) { var newValue = GetThresHoldValid(this.tempDiffWarning, value, ThresHoldType.TempDif); SetProperty(ref tempDiffWarning, newValue); } } }

        public ThresHold(string sensorID)
        {
            this.SensorID = sensorID;
        }
        /// <summary>
        /// Accepts current-culture text with only digits and a decimal point (so "-1" fails), and
        /// only values that IsMinorityDigits allows for 1 digit. Temp accepts 0 to 999.9 and
        /// TempDif accepts 0.1 to 999.9: "0" is kept as "0.0" for Temp but returns oldValue for
        /// TempDif.
        /// </summary>
        private string GetThresHoldValid(string oldValue, string newValue, ThresHoldType type)
        {
            if (double.TryParse(newValue, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo, out double value) && K6pmConstants.IsMinorityDigits(value, 1))
            {
                double minValue = 0;

                if (type == ThresHoldType.TempDif)
                {
                    minValue = 0.1;
                }
               
                if (value < minValue || value > 999.9)
                {
                    return oldValue;
                }
                else
                {
                    // Formatted with the current culture, the same one used for parsing, so the
                    // stored text parses again.
                    return value.ToString("0.0");
                }
            }

            return oldValue;
        }
    }
}
