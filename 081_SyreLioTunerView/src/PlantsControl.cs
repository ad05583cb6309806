/*
 * Builds the plants view as a WPF user control whose content comes from its markup through
 * InitializeComponent.
 */
namespace SyreLio.Tuner.View
{
    using System.Windows.Controls;

    public partial class PlantsControl : UserControl
    {
        #region Constructor/Destructor.

        public PlantsControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
