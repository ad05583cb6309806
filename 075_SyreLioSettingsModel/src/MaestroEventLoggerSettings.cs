using System;

namespace SyreLio.Settings.Model
{
    /// <summary>
    /// The settings category of the motion controller's event logger. Its options live in
    /// MaestroEventLoggerToolSettingsModel; this category gives the page its name and description.
    /// </summary>
    [Serializable]
    public class MaestroEventLoggerSettings : CategoryItem
    {
        public MaestroEventLoggerSettings()
            : base("MaestroEventLogger")
        {
        }
    }
}
