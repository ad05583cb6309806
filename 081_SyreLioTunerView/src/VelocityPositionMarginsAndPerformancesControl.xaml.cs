/*
 * Code-behind for a user control whose only added logic is a HasError flag, which XAML can bind to
 * show or report an error state.
 */
using System.Windows;
using System.Windows.Controls;


namespace SyreLio.Tuner.View
{
	/// <summary>
	/// Interaction logic for VelocityPositionMarginsAndPerformancesControl.xaml
	/// </summary>
	public partial class VelocityPositionMarginsAndPerformancesControl : UserControl
	{
        public VelocityPositionMarginsAndPerformancesControl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// A dependency property rather than a plain field, so bindings and triggers see changes;
        /// it defaults to false.
        /// </summary>
        public static readonly DependencyProperty HasErrorProperty =
            DependencyProperty.Register("HasError",
                typeof(bool),
                typeof(VelocityPositionMarginsAndPerformancesControl), 
                new UIPropertyMetadata(false)
                );

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }
    }
}
