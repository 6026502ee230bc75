using System.Globalization;
using DDTool.Domain.Common;

namespace DDTool.Domain.Communication.K6PM
{
    public static partial class K6pmConstants
    {
        /// <summary>
        /// Whether the value has at most the given number of decimal places: 12.3 has one, 12.34 two.
        /// </summary>
        public static bool IsMinorityDigits(double value, int digits)
        {
            var number = (decimal)value;
            return decimal.Round(number, digits) == number;
        }

        /// <summary>
        /// The raw device temperature, in tenths of a degree, of a display text such as "12.3" (123);
        /// text that is not a number, such as an empty row, gives 0.
        /// </summary>
        public static short CnvDispValueToTemp(string dispValue)
        {
            if (!double.TryParse(dispValue, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out var value))
            {
                return 0;
            }
            return (short)Math.Round(value * 10.0);
        }

        /// <summary>
        /// The display text of a raw device temperature in tenths of a degree: 123 gives "12.3".
        /// </summary>
        public static string CnvTempToDispValue(int value)
        {
            return (value / 10.0).ToString("0.0");
        }

        /// <summary>
        /// The ambient temperature the threshold calculation starts from when none is stored: the
        /// highest standard ambient temperature, 40 °C (104 °F).
        /// </summary>
        public static double GetMaxStandardTemp(TemperatureUnitRange unit)
        {
            return unit == TemperatureUnitRange.Celsius ? 40.0 : 104.0;
        }
    }
}
