using System.Windows.Controls;
using SyreLio.ApplicationTools.ViewModel.ExternalReference;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.View.Feedback;

namespace SyreLio.ApplicationTools.View.ExternalReference
{
	/// <summary>
	/// The direct reference command page of the external reference: where the reference is
	/// injected and the sensor it comes from.
	/// </summary>
	public partial class DirectReferenceCommandPageControl : UserControl, IPageView
	{
		private DirectReferenceCommandPageVM _pageModel;

		public DirectReferenceCommandPageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				_pageModel = value as DirectReferenceCommandPageVM;
				// As on the tuner's feedback page, the view hands the page the sensors' view models
				// before the bindings see it.
				if (_pageModel != null && _pageModel.SensorsVM == null)
				{
					_pageModel.SensorsVM = CreateSensorVMDictionary.GetSensorVM();
				}
				DataContext = _pageModel;
			}
		}
	}
}
