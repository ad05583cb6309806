/*
 * Hosts the gantry identification page, which takes its view model through PageModel and exposes a
 * RecorderViewExt as a dependency property. Assigning PageModel sets the model as the DataContext.
 * It then sets the recorder model's ID to that recorder model's runtime type name and activates
 * the recorder each time a page model is assigned.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.View;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for GantryIdentificationControl.xaml
    /// </summary>
    public partial class GantryIdentificationControl : UserControl, IPageViewWithRecorder
    {
        private GantryIdentificationVM _pageModel;

        public IPageModel PageModel
        {
            get
            {
                return _pageModel;
            }
            set
            {
                // The 'as' cast gives null for any page model that is not a
                // GantryIdentificationVM.
                _pageModel = value as GantryIdentificationVM;
                DataContext = _pageModel;

                // The ID is set before activation.
                _pageModel.Model.RecorderModel.ID = _pageModel.Model.RecorderModel.GetType().Name;
                _pageModel.Model.RecorderModel.Activate();
            }
        }

        /// <summary>
        /// With a null default, no recorder view is shown until one is set or bound.
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(GantryIdentificationControl), new UIPropertyMetadata(null));
        public RecorderViewExt RecorderContent
        {
            get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
     
        public GantryIdentificationControl()
        {
            InitializeComponent();
        }
    }
}
