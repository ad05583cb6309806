/*
 * Hosts the scheduling page, which shows its page model's data next to a recorder view. The page
 * host sets PageModel, and that value becomes the DataContext. RecorderContent is a dependency
 * property that holds the recorder view, so the XAML can bind to it. A DataGrid behavior in the
 * same file keeps rows of any grid it is attached to from leaving edit mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for SchedulingPageControl
    /// </summary>
    public partial class SchedulingPageControl :
     UserControl, IPageViewWithRecorder, Model.ITunerPageView
    {
        /// <summary>
        ///  Backing for RecorderContent DependencyProperty
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty =
            DependencyProperty.Register("RecorderContent",
                typeof(SyreLio.Recorder.View.RecorderViewExt),
                    typeof(SchedulingPageControl),
                        new UIPropertyMetadata(null));
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        private ViewModel.SchedulingPageVM _pageModel;
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public SchedulingPageControl()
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
                // A page model of any other type, or null, leaves the field null and clears the
                // DataContext.
                _pageModel = value as ViewModel.SchedulingPageVM;
                this.DataContext = _pageModel;
            }
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Recorder.View.RecorderViewExt RecorderContent
        {
            // The getter reads through the dependency property, so it also returns values supplied
            // by bindings or styles, not only those set through this setter.
            get { return (Recorder.View.RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
        //------------------------------------------------------------------------
    }

    public class DataGridEnterBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Runs when the behavior is attached to a DataGrid in XAML. AssociatedObject is that grid.
        /// </summary>
        protected override void OnAttached()
        {
            // Setting Cancel on every RowEditEnding keeps the current row in edit mode instead of
            // ending the edit. This holds for each row of the attached grid.
            this.AssociatedObject.RowEditEnding +=
                (sender, e) => e.Cancel = true;
        }
    }
}
