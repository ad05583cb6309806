/*
 * WPF page for velocity/position Bode verification. Its PageModel setter binds the view model as
 * DataContext, stamps the recorder model's ID with that model's runtime type name, and activates
 * the recorder. RecorderContent is a dependency property that stays null until the host assigns a
 * recorder view.
 */
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Recorder.View;
using SyreLio.View.Tools;

namespace SyreLio.Tuner.View
{
	/// <summary>
	/// Interaction logic for VelocityPositionBodeVerificationPageControl.xaml
	/// </summary>
	public partial class VelocityPositionBodeVerificationPageControl : UserControl, IPageViewWithRecorder
	{
        VelocityPositionBodeVerificationVM _pageModel = null;
        public IPageModel PageModel { get { return _pageModel; }
            set 
            { 
                // The value must be a VelocityPositionBodeVerificationVM; otherwise the lines
                // below throw NullReferenceException.
                _pageModel = value as VelocityPositionBodeVerificationVM;
                DataContext = _pageModel; 
                // The ID is the class name of the recorder model object, not of this control, so
                // every instance of this page uses the same ID.
                _pageModel.Model.RecorderModel.ID = _pageModel.Model.RecorderModel.GetType().Name;
                _pageModel.Model.RecorderModel.Activate();
            }
        }
		public VelocityPositionBodeVerificationPageControl()
		{
			this.InitializeComponent();
            
		}

        /// <summary>
        /// Defaults to null. TunerToolView tests it for null to decide whether a recorder still has
        /// to be built.
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty =
      DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(VelocityPositionBodeVerificationPageControl), new UIPropertyMetadata(null));
        public RecorderViewExt RecorderContent
        {
            get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
	}
}
