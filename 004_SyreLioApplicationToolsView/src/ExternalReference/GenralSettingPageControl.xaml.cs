using System.Windows.Controls;
using SyreLio.ApplicationTools.ViewModel.ExternalReference;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.ApplicationTools.View.ExternalReference
{
	/// <summary>
	/// The general settings page of the external reference.
	/// </summary>
	public partial class GenralSettingPageControl : UserControl, IPageView
	{
		private GenralSettingPageVM _pageModel;

		public GenralSettingPageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				// A page model of another type becomes null here and clears the DataContext.
				_pageModel = value as GenralSettingPageVM;
				DataContext = _pageModel;
			}
		}
	}
}
