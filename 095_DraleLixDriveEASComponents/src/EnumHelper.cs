/*
 * Maps an enum value to a readable error description from the library's resources, falling back to
 * the value's name.
 */
using System;
using System.Text;
using DraleLix.Drive.EASComponents.Properties;

namespace DraleLix.Drive.EASComponents
{
    #region EAS Enum Helper

    public static class EnumHelper
    {
        public static string GetDescription(object enumValue)
        {
            // Builds the key as "LibraryErrorCodes_" plus the value's name, e.g. a value named
            // Timeout gives "LibraryErrorCodes_Timeout".
            string resKey = string.Format("{0}_{1}", "LibraryErrorCodes", enumValue.ToString());
            try
            {
                return LibraryErrorDescriptions.ResourceManager.GetString(resKey);
            }
            catch
            {
                // Used only when the lookup throws; a key with no entry returns null instead.
                return enumValue.ToString();
            }
        }
    }

    #endregion
}
