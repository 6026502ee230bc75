using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace DDTool.Domain.Common
{
    /// <summary>
    /// Shows an enum value as the localized name of its [Display] attribute, or as the member name
    /// when it has none.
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

        public static string GetEnumDisplayAttributeValue(Enum value)
        {
            return EnumHelper.GetAttributeOfType<DisplayAttribute>(value)?.GetName() ?? value.ToString();
        }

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
            return value.GetType().GetField(value.ToString())?.GetCustomAttribute<T>();
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The localized [Display] name of the value, or its member name.
        /// </summary>
        public static string GetEnumDisplayAttributeValue(this Enum value) => EnumDisplayTypeConverter.GetEnumDisplayAttributeValue(value);

        /// <summary>
        /// The [Description] text of the value, or its member name.
        /// </summary>
        public static string GetEnumDescriptionAttributeValue(this Enum value) => EnumDisplayTypeConverter.GetEnumDescriptionAttributeValue(value);
    }
}
