using System.Windows.Controls;
using SyreLio.ApplicationTools.ViewModel.ExternalReference;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.View.Feedback;

namespace SyreLio.ApplicationTools.View.ExternalReference
{
	/// <summary>
	/// The master sensor page of the external reference: the sensor that gives the master
	/// position and its properties.
	/// </summary>
	public partial class MasterSensorSettingPageControl : UserControl, IPageView
	{
		private MasterSensorSettingPageVM _pageModel;

		public MasterSensorSettingPageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				_pageModel = value as MasterSensorSettingPageVM;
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
