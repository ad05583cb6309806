/*
 * Code-behind for a page view that hosts a recorder. Assigning PageModel binds the view model as
 * DataContext, names its recorder model and activates it. RecorderContent holds the recorder view
 * shown in the page.
 */
using System.Windows;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.View;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
	/// <summary>
	/// Interaction logic for VelocityPositionIdentificationPageControl.xaml
	/// </summary>
	public partial class VelocityPositionIdentificationPageControl : IPageViewWithRecorder
	{
		public VelocityPositionIdentificationPageControl()
		{
			InitializeComponent();
		}

		private VelocityPositionIdentificationVM _pageModel;

		public IPageModel PageModel
		{
			get { return _pageModel;}
			set
			{
				// The cast yields null for any other model type, and the lines below dereference
				// it, so only this page's view model may be assigned.
				_pageModel = value as VelocityPositionIdentificationVM;
				DataContext = _pageModel;
				// The ID is set before Activate, so the recorder is activated under its runtime
				// class name.
				_pageModel.Model.RecorderModel.ID = _pageModel.Model.RecorderModel.GetType().Name;
				_pageModel.Model.RecorderModel.Activate();
			}
		}

		public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", 
			typeof(RecorderViewExt), typeof(VelocityPositionIdentificationPageControl), new UIPropertyMetadata(null));

        public RecorderViewExt RecorderContent 
        {
            get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value);} 
        }



	}
}
