using System.Globalization;
using System.Windows.Data;

namespace DDTool.UI.Common.Binding
{
    /// <summary>
    /// True when the bound enum value has the name given as the parameter; back, true gives that
    /// value and false leaves the source as it is.
    /// </summary>
    public class EnumToBooleanBindingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString() == parameter?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true && parameter != null ? Enum.Parse(targetType, parameter.ToString()!) : System.Windows.Data.Binding.DoNothing;
        }
    }
}
