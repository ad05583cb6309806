/*
 * Code-behind for a user control that builds its XAML and then sets its display language.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    /// Interaction logic for AxisMotionToolView.xaml
    /// </summary>
    public partial class AxisMotionToolView : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AxisMotionToolView()
        {
            InitializeComponent();
            // Makes bindings format numbers and dates by the current culture instead of the
            // default en-US.
            Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);
        }
    }
}
