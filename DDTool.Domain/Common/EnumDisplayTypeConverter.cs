using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// Shows an enum value by the name of its [Display] attribute (localized through its
    /// ResourceType), or by its own name when it has none.
    /// </summary>
    public class EnumDisplayTypeConverter(Type type) : EnumConverter(type)
    {
        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum item)
            {
                var field = item.GetType().GetField(item.ToString());
                var display = field?.GetCustomAttributes(typeof(DisplayAttribute), false).OfType<DisplayAttribute>().FirstOrDefault();
                return display?.GetName() ?? item.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
