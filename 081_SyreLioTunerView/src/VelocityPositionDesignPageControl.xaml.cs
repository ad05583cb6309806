/*
 * WPF page for velocity/position design. Assigning PageModel makes the view model the DataContext
 * and activates its recorder model, without setting the recorder's ID. RecorderContent is a
 * dependency property, null by default, that the host fills with a recorder view.
 */
using SyreLio.Tuner.ViewModel;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.Base;
using SyreLio.Recorder.View;

namespace SyreLio.Tuner.View
{
	/// <summary>
	/// Interaction logic for VelocityPositionDesignPageControl.xaml
	/// </summary>
	public partial class VelocityPositionDesignPageControl : UserControl, IPageViewWithRecorder
	{
        VelocityPositionDesignVM _pageModel = null;
        public IPageModel PageModel { get { return _pageModel; }
            set 
            { 
                // The value must be a VelocityPositionDesignVM; otherwise the next lines throw
                // NullReferenceException.
                _pageModel = value as VelocityPositionDesignVM;
                DataContext = _pageModel;
                // Activation happens on every assignment, including when the same view model is
                // assigned again.
                _pageModel.Model.RecorderModel.Activate();
            }

        }

		public VelocityPositionDesignPageControl()
		{
			this.InitializeComponent();
            
		}
        
        /// <summary>
        /// Registered with a null default. The host's null check on it decides whether a recorder
        /// still has to be created for this page.
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty =
      DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(VelocityPositionDesignPageControl), new UIPropertyMetadata(null));
        public RecorderViewExt RecorderContent
        {
            get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
	}
}
