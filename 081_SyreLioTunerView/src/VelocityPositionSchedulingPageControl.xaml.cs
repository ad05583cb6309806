/*
 * Code-behind for a scheduling page view that hosts a recorder. Assigning PageModel binds a
 * VelocityPositionVerificationVM as DataContext and activates its recorder tool model.
 * RecorderContent holds the recorder view placed in the page.
 */
using System.Windows;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.View;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
	/// <summary>
	/// Interaction logic for VelocityPositionVerificationPageControl.xaml
	/// </summary>
	public partial class VelocityPositionSchedulingPageControl : IPageViewWithRecorder
	{
		public VelocityPositionSchedulingPageControl()
		{
            InitializeComponent();
		}

		private VelocityPositionVerificationVM _pageModel;

		public IPageModel PageModel
		{
			get { return _pageModel;}
			set
			{
				// Any other model type becomes null here, and the activation call below needs a
				// non-null model.
				_pageModel = value as VelocityPositionVerificationVM;
				DataContext = _pageModel;
                // Unlike the identification page, no recorder ID is set before activation.
                _pageModel.RecorderToolModel.Activate();
			}
		}

        public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent"
            , typeof(RecorderViewExt), typeof(VelocityPositionSchedulingPageControl), new UIPropertyMetadata(null));

        public RecorderViewExt RecorderContent
        {
            get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
    }

}
