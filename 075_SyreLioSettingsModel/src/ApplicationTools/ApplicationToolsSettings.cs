/*
 * Settings category for application tools; it adds no members and only passes the name
 * "ApplicationToolsSettings" to the CategoryItem base.
 */
using System;

namespace SyreLio.Settings.Model.ApplicationTools
{
    [Serializable]
    public class ApplicationToolsSettings : CategoryItem
    {
        public ApplicationToolsSettings()
            : base("ApplicationToolsSettings")
        {
        }
    }
}
