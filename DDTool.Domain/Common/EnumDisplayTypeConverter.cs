using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// Shows an enum value as the name of its [Display] attribute (read from its ResourceType when
    /// one is given), or as the value's own name when it has none.
    /// </summary>
    public class EnumDisplayTypeConverter : EnumConverter
    {
        public EnumDisplayTypeConverter(Type type) : base(type)
        {
        }

        public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum enumValue)
            {
                return GetEnumDisplayAttributeValue(enumValue);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// The [Display] name of the value, or its own name.
        /// </summary>
        public static string GetEnumDisplayAttributeValue(Enum value)
        {
            return EnumHelper.GetAttributeOfType<DisplayAttribute>(value)?.GetName() ?? value.ToString();
        }

        /// <summary>
        /// The [Description] text of the value, or its own name.
        /// </summary>
        public static string GetEnumDescriptionAttributeValue(Enum value)
        {
            return EnumHelper.GetAttributeOfType<DescriptionAttribute>(value)?.Description ?? value.ToString();
        }
    }

    public static class EnumHelper
    {
        /// <summary>
        /// The attribute of type T on the enum value's field, or null.
        /// </summary>
        public static T? GetAttributeOfType<T>(Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : (T?)Attribute.GetCustomAttribute(field, typeof(T));
        }
    }

    public static class EnumExtensions
    {
        /// <inheritdoc cref="EnumDisplayTypeConverter.GetEnumDescriptionAttributeValue(Enum)"/>
        public static string GetEnumDescriptionAttributeValue(this Enum value)
        {
            return EnumDisplayTypeConverter.GetEnumDescriptionAttributeValue(value);
        }
    }
}
