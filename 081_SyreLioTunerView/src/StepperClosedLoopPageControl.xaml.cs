/*
 * Hosts the stepper closed-loop page together with a recorder view. The host assigns PageModel,
 * which sets the DataContext and then activates the page model's recorder tool model.
 * RecorderContent is a dependency property that holds the recorder view for the XAML to bind to.
 */
using System.Windows;
using System.Windows.Controls;

using SyreLio.Tuner.Model;
using SyreLio.View.Tools;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for StepperClosedLoopPageControl
    /// </summary>
    public partial class StepperClosedLoopPageControl :
     UserControl, IPageViewWithRecorder, Model.ITunerPageView
    {
        //------------------------------------------------------------------------
        /// <summary>
        ///  Backing for RecorderContent DependencyProperty
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty =
            DependencyProperty.Register("RecorderContent",
                typeof(SyreLio.Recorder.View.RecorderViewExt),
                    typeof(StepperClosedLoopPageControl),
                        new UIPropertyMetadata(null));
        //------------------------------------------------------------------------
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        private ViewModel.StepperClosedLoopPageVM _pageModel;
        //------------------------------------------------------------------------
        public StepperClosedLoopPageControl()
        {
            InitializeComponent();
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Core.UI.WPF.TreeWithPages.IPageModel PageModel {
            get {
                return _pageModel;
            }
            set {
                // A model of any other type becomes null, so the DataContext is cleared and the
                // activation below is skipped.
                _pageModel = value as ViewModel.StepperClosedLoopPageVM;
                this.DataContext = _pageModel;

                // Activation runs on every assignment of a matching model, even when the same
                // model is set again, because this setter has no equality check.
                if (_pageModel != null)
                    _pageModel.RecorderToolModel.Activate();

            }
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Recorder.View.RecorderViewExt RecorderContent
        {
            // Casting the stored value back to RecorderViewExt holds because the property is
            // registered with that type, so only that type or null can be stored.
            get { return (Recorder.View.RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
        //------------------------------------------------------------------------
        //------------------------------------------------------------------------
    }
}
