using System.Windows.Controls;
using SyreLio.ApplicationTools.Model.OutputCompare;
using SyreLio.ApplicationTools.ViewModel.OutputCompare;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.ApplicationTools.View.OutputCompare
{
	/// <summary>
	/// The output compare page of the application tools: the two output compares, their tables and
	/// the table commands.
	/// </summary>
	public partial class OutputComparePageControl : UserControl, IPageView
	{
		private OutputCompareVM _pageModel;

		public OutputComparePageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				// A page model of another type becomes null here and clears the DataContext.
				_pageModel = value as OutputCompareVM;
				DataContext = _pageModel;
			}
		}

		/// <summary>
		/// The mode chosen for an output compare: its model takes it through SetMode, and the page
		/// hands the two output compares' modes on to the drive.
		/// </summary>
		private void OnModeSelected(object sender, SelectionChangedEventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			OutputCompareModel model = comboBox.DataContext as OutputCompareModel;
			if (model != null && comboBox.SelectedItem is OutputCompareMode)
			{
				model.SetMode((OutputCompareMode)comboBox.SelectedItem);
			}
		}
	}
}
