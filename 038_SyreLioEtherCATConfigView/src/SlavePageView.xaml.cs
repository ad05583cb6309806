/*
 * Code-behind for a WPF user control that loads its XAML layout and passes a lost-focus event on
 * to its bound view model.
 */
using SyreLio.EtherCATConfig.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.EtherCATConfig.View
{
	/// <summary>
	/// Interaction logic for SlavePageView.xaml
	/// </summary>
	public partial class SlavePageView : UserControl
	{
		public SlavePageView()
		{
			InitializeComponent();
		}

		private void MainProprtyGridLostFocus(object sender, RoutedEventArgs e)
		{
			// The type check makes the handler do nothing when DataContext is null or is not a
			// SlavePageViewModel.
			if (this.DataContext is SlavePageViewModel)							
				(this.DataContext as SlavePageViewModel).MainProprtyGridLostFocus(sender,e);
			
		}
	}
}
