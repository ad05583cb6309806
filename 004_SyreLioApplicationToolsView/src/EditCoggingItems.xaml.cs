using System.Windows;

namespace SyreLio.ApplicationTools.View
{
	/// <summary>
	/// Interaction logic for EditCoggingItems.xaml: the window that edits a range of cogging table
	/// rows. Its view model is an EditCoggingItemsViewModel.
	/// </summary>
	public partial class EditCoggingItems : Window
	{
		public EditCoggingItems()
		{
			InitializeComponent();
		}
	}
}
