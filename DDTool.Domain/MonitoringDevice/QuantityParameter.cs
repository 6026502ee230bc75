namespace DDTool.Domain.MonitoringDevice
{
    /// <summary>
    /// A fixed-point setting: the raw integer Value stands for Value × 10^-DecimalPlace and is kept
    /// between Minimum and Maximum (raw values).
    /// </summary>
    public class QuantityParameter
    {
        public QuantityParameter()
        {
        }

        public QuantityParameter(int minimum, int maximum, int decimalPlace, int defaultValue, string unit = "")
        {
            Minimum = minimum;
            Maximum = maximum;
            DecimalPlace = decimalPlace;
            DefaultValue = defaultValue;
            Unit = unit;
            Value = defaultValue;
        }

        public int Value { get; set; }

        public int Minimum { get; set; }

        public int Maximum { get; set; }

        public int DecimalPlace { get; set; }

        public int DefaultValue { get; set; }

        public string Unit { get; set; } = string.Empty;

        public double ValueAsDecimal => ToDecimal(Value);

        public double MinimumAsDecimal => ToDecimal(Minimum);

        public double MaximumAsDecimal => ToDecimal(Maximum);

        /// <summary>
        /// Sets the raw value, clamped to the limits.
        /// </summary>
        public void SetValue(int value)
        {
            Value = Math.Clamp(value, Minimum, Maximum);
        }

        /// <summary>
        /// Sets the value from its decimal form, rounded to the decimal places and clamped.
        /// </summary>
        public void SetValue(double value)
        {
            SetValue((int)Math.Round(value * Math.Pow(10, DecimalPlace)));
        }

        public void SetDefaultValue()
        {
            Value = DefaultValue;
        }

        private double ToDecimal(int raw) => raw / Math.Pow(10, DecimalPlace);
    }
}
