/*
 * Markup extension that looks up a localized string by Assembly and Key in the current UI culture,
 * giving an empty string when either is unset or nothing is found.
 */
using DDTool.UI.Common.Resources;
using System.Globalization;
using System.Windows.Markup;

namespace DDTool.UI.Common.MarkupExtensions
{
    public class ResxExtension : MarkupExtension
    {
        public string? Assembly { get; set; }
        public string? Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Assembly == null || Key == null) { return string.Empty; }
            return ResourceManagers.GetString(Assembly, Key, CultureInfo.CurrentUICulture);
        }
    }
}
