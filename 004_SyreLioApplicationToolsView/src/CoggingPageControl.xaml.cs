/*
 * A cogging page view whose DataContext is its CoggingPageVM, with a recorder control held in a
 * dependency property. Assigning PageModel activates the recorder model of the tool's cogging data
 * whenever both the view model and its tool model are present.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.ApplicationTools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.View;
using SyreLio.Recorder.View;
using System.Globalization;
using System.Windows.Markup;

namespace SyreLio.ApplicationTools.View
{
	public partial class CoggingPageControl : UserControl, IPageViewWithRecorder
	{
		public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CoggingPageControl), new UIPropertyMetadata(null));

		private CoggingPageVM _pageModel;

		public CoggingPageControl()		
		{
			InitializeComponent();
			// WPF bindings format with en-US by default. Setting Language makes numbers in this
			// page use the current culture.
			this.Language = XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag);

		}

		public IPageModel PageModel
		{
			get {return _pageModel;}
			set
			{
				_pageModel = value as CoggingPageVM;
				DataContext = _pageModel;
				if ((_pageModel != null) && (_pageModel.ToolModel != null))
				{
					(_pageModel.ToolModel as ApplicationToolsToolModel).CoggingData.RecorderModel.Activate();
				}
			}
		}

		public RecorderViewExt RecorderContent
		{
			get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
			set { SetValue(RecorderContentProperty, value); }
		}
	}
}
