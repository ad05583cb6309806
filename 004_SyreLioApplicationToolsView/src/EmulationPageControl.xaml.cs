using System.Windows.Controls;
using SyreLio.ApplicationTools.ViewModel;
using SyreLio.Core.UI.WPF.TreeWithPages;

namespace SyreLio.ApplicationTools.View
{
	/// <summary>
	/// The emulation page of the application tools: the encoder emulation output and its PWM
	/// settings.
	/// </summary>
	public partial class EmulationPageControl : UserControl, IPageView
	{
		private EmulationPageVM _pageModel;

		public EmulationPageControl()
		{
			InitializeComponent();
		}

		public IPageModel PageModel
		{
			get { return _pageModel; }
			set
			{
				// A page model of another type becomes null here and clears the DataContext.
				_pageModel = value as EmulationPageVM;
				DataContext = _pageModel;
			}
		}
	}
}
