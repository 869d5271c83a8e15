/*
 * Loads culture-specific strings from this assembly's "Resources.Strings" manifest resources and
 * exposes typed accessors on the resulting ResourceSet.
 */
using System.Globalization;
using System.Resources;

namespace Enterprise.Common.Localizing
{
    public class StringResourcesProviderFactory
    {
        public ResourceSet CreateResourceProvider(CultureInfo culture)
        {
            // Both flags are true, so the set is loaded if it is not cached, and missing cultures
            // fall back to their parent cultures.
            return new ResourceManager("Resources.Strings", typeof(StringResourcesProviderFactory).Assembly)
                .GetResourceSet(culture, true, true);
        }
    }
}

namespace Resources.Strings
{
    public static class StringResources
    {
        public static string GetString_Installer_ServiceName(this ResourceSet resources)
        {
            return resources.GetString("Installer_ServiceName");
        }
    }
}

namespace Resources.Brand.Invariant
{
    public static class Brand
    {
        public const string EventLogName = "Daldario Security for Exchange Servers";
        public const string EventSource = "KSE";
    }
}
