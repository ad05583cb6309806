using SyreLio.Settings.Model;

namespace SyreLio.View.WinStyle
{
    /// <summary>
    /// A tool view that restyles itself when the colour scheme of the visualization settings
    /// changes.
    /// </summary>
    public interface IColoredToolView
    {
        void SetColorScheme(ColorSchemeEnum scheme);
    }
}
