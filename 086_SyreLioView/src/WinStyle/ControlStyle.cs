using System.Drawing;
using SyreLio.Settings.Model;

namespace SyreLio.View.WinStyle
{
    /// <summary>
    /// Sets the back and fore colours of a Windows Forms control and of every control inside it.
    /// </summary>
    public class ControlStyle : IControlStyle
    {
        public void ApplyStyle(System.Windows.Forms.Control control, ColorSchemeEnum scheme)
        {
            if (control == null)
            {
                return;
            }

            switch (scheme)
            {
                case ColorSchemeEnum.Black:
                    control.BackColor = Color.FromArgb(83, 83, 83);
                    control.ForeColor = Color.White;
                    break;
                case ColorSchemeEnum.Blue:
                    control.BackColor = Color.FromArgb(213, 228, 242);
                    control.ForeColor = Color.Black;
                    break;
                default:
                    control.BackColor = Color.FromArgb(233, 236, 240);
                    control.ForeColor = Color.Black;
                    break;
            }

            foreach (System.Windows.Forms.Control child in control.Controls)
            {
                ApplyStyle(child, scheme);
            }
        }
    }
}
