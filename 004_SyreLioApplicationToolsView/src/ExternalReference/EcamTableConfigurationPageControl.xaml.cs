using System.Windows.Controls;
using SyreLio.ApplicationTools.ViewModel.ExternalReference;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.ApplicationTools.View.ExternalReference
{
	/// <summary>
	/// The ECAM table page of the external reference: the cam table's settings, its rows and its
	/// chart.
	/// </summary>
	public partial class EcamTableConfigurationPageControl : UserControl, IPageView
	{
		private EcamTableConfigurationPageVM _pageModel;

		public EcamTableConfigurationPageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				_pageModel = value as EcamTableConfigurationPageVM;
				DataContext = _pageModel;
				// The chart shows the page's recorder, active while the page is (the page
				// deactivates it), as the cogging page does with its recorder.
				if (_pageModel != null)
				{
					chart.ToolModel = _pageModel.RecorderModel;
					_pageModel.RecorderModel.Activate();
				}
			}
		}
	}
}
