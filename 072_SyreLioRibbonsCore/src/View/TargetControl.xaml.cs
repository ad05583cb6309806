using System.Windows.Controls;

namespace SyreLio.Ribbons.Core.View
{
    /// <summary>
    /// Interaction logic for TargetControl.xaml
    /// </summary>
    public partial class TargetControl : UserControl
    {
        #region C'Tor

        /// <summary>
        /// creates an instance of <see cref="TargetControl"/>
        /// </summary>
        public TargetControl()
        {
            // InitializeComponent creates targetCombo and filterTargetCombo from the XAML; they
            // are null until it runs.
            this.InitializeComponent();
        }

        #endregion
    }
}
