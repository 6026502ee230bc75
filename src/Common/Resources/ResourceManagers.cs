/*
 * Static registry of resource managers keyed by assembly name, filled once by the static
 * constructor. The lookup helpers resolve a key in a culture and return an empty string whenever
 * the manager or the key is missing.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace DDTool.UI.Common.Resources
{
    internal static class ResourceManagers
    {
        private static readonly Dictionary<string, ResourceManager> resourceManagers = new();

        private static readonly string applicationAssemblyName = "DDTool.Application";
        private static readonly string domainAssemblyName = "DDTool.Domain";
        private static readonly string domainFeaturesAssemblyName = "DDTool.Domain.Features";

        /// <summary>
        /// Loads both assemblies the first time the type is used; if Assembly.Load throws, the type
        /// fails to initialize and every later call throws a TypeInitializationException.
        /// </summary>
        static ResourceManagers()
        {
            var applicationAssembly = Assembly.Load(applicationAssemblyName);
            // The base name is the assembly name plus ".Properties.Resources".
            resourceManagers.TryAdd(applicationAssemblyName, new(applicationAssemblyName + ".Properties.Resources", applicationAssembly));

            var domainAssembly = Assembly.Load(domainAssemblyName);
            resourceManagers.TryAdd(domainAssemblyName, new(domainAssemblyName + ".Properties.Resources", domainAssembly));
            // The features entry is stored under its own key but reads a separate
            // FeaturesResources table from the Domain assembly.
            resourceManagers.TryAdd(domainFeaturesAssemblyName, new(domainAssemblyName + ".Properties.FeaturesResources", domainAssembly));
        }

        internal static string GetString(string assemblyName, string key, CultureInfo cultureInfo)
        {
            // An unknown assembly name gives no manager and a missing key gives null; both end as
            // an empty string.
            return resourceManagers.GetValueOrDefault(assemblyName)?.GetString(key, cultureInfo) ?? string.Empty;
        }

        internal static string GetApplicationString(string key)
        {
            return GetString(applicationAssemblyName, key, CultureInfo.CurrentUICulture);
        }

        internal static string GetDomainString(string? key)
        {
            // A null key is answered with an empty string before any lookup.
            if (key == null) { return string.Empty; }
            return GetString(domainAssemblyName, key, CultureInfo.CurrentUICulture);
        }

        internal static string GetDomainFeaturesString(string key)
        {
            return GetString(domainFeaturesAssemblyName, key, CultureInfo.CurrentUICulture);
        }
    }
}
