using System;
using System.Resources;

namespace SyreLio.View.Model.SystemConfiguration
{
    /// <summary>
    /// Display text of an enum value from a resource table, under the key "EnumType_Member"
    /// (e.g. "HardwareType_SCORE"); the member name when the table has no text for it.
    /// </summary>
    public static class EnumDisplayNameExtensions
    {
        public static string GetDisplayName(this Enum value, ResourceManager resourceManager)
        {
            string text = resourceManager.GetString(value.GetType().Name + "_" + value);
            return string.IsNullOrEmpty(text) ? value.ToString() : text;
        }
    }
}
