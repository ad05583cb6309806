using SyreLio.Settings.Model.Properties;

namespace SyreLio.Settings.Model.Resources
{
    /// <summary>
    /// Display names of GDI parameters.
    /// </summary>
    public static class GdiParameterHelper
    {
        /// <summary>
        /// The resource text named after the parameter key, or the key itself when there is none.
        /// </summary>
        public static string GetParameterName(GdiParameter parameter)
        {
            if (parameter == null || string.IsNullOrEmpty(parameter.Key))
            {
                return string.Empty;
            }

            return SettingsModelResources.ResourceManager.GetString(parameter.Key) ?? parameter.Key;
        }
    }
}
