using SyreLio.Settings.Model;

namespace SyreLio.View.WinStyle
{
    /// <summary>
    /// Paints a Windows Forms control in the colours of a scheme.
    /// </summary>
    public interface IControlStyle
    {
        void ApplyStyle(System.Windows.Forms.Control control, ColorSchemeEnum scheme);
    }
}
