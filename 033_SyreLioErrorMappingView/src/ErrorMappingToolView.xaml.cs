/*
 * Hosts the error-mapping tool. Setting ToolModel stores the view model and makes it the
 * DataContext. Each DataContext change then subscribes to the model's ExperimentEnded event and
 * hands its EditingChartModel to the "recorder" resource. When an experiment ends and the run-time
 * model reports IsDone, a modal ExperimentEndDialog owned by the main window shows that run-time
 * model. HelpKey is read through ToolModel.
 */
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorMapping.View.Experiment;
using SyreLio.ErrorMapping.ViewModel;
using SyreLio.Tools.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace SyreLio.ErrorMapping.View
{
    /// <summary>
    /// Interaction logic for ErrorMappingToolView.xaml
    /// </summary>
    public partial class ErrorMappingToolView : UserControl, SyreLio.View.Tools.IToolView, IHelpService
    {
        public ErrorMappingToolView()
        {
            InitializeComponent();
            // Doing the work in the DataContext handler lets the view model arrive either through
            // ToolModel or through a normal DataContext assignment.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ErrorMappingEditingView_DataContextChanged);
            TryActivateChart();
        }

        private void ErrorMappingEditingView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The subscription is added on each change to a view model of this type; nothing here
            // removes it.
            if (this.DataContext is ErrorMapingToolViewModel)
            {
                (this.DataContext as ErrorMapingToolViewModel).ExperimentEnded += new System.EventHandler(On_ExperimentEnded);
            }

            TryActivateChart();
        }

        private void On_ExperimentEnded(object sender, System.EventArgs e)
        {
            // Reads the model through ToolModel, which is non-null only after ToolModel has been
            // set; an ended experiment that is not done shows nothing.
            if ((ToolModel as ErrorMapingToolViewModel).RunTimeModel.IsDone)
            {
                IntPtr mainWindowHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                //popup window
                ExperimentEndDialog dialog = new ExperimentEndDialog();
                //call the showDialog with the owner wnd as a param - to set the window owner- so when the main window closes, all the popup windows will do as well
                new WindowInteropHelper(dialog).Owner = mainWindowHandle;
                dialog.DataContext = new ExperimentEndDialogVM((ToolModel as ErrorMapingToolViewModel).RunTimeModel);
                // ShowDialog blocks until the dialog closes.
                dialog.ShowDialog();
            }
        }


        /// <summary>
        /// Called from both the constructor and the DataContext handler, so the chart is wired
        /// whenever a view model is present, whichever comes first.
        /// </summary>
        private void TryActivateChart()
        {
            if (this.DataContext != null && this.DataContext is ErrorMapingToolViewModel)
            {
                ActivateChart();
            }
        }

        /// <summary>
        /// Activate is called on the model just assigned, so the recorder shows this view model's
        /// editing chart and uses its own help key.
        /// </summary>
        private void ActivateChart()
        {
            (this.Resources["recorder"] as Recorder.View.RecorderViewExt).ToolModel = (this.DataContext as ErrorMapingToolViewModel).EditingChartModel;
            (this.Resources["recorder"] as Recorder.View.RecorderViewExt).ToolModel.Activate();
            (this.Resources["recorder"] as Recorder.View.RecorderViewExt).HelpKey = "ErrorMappingToolModel";
        }

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(ContentControl), typeof(ErrorMappingToolView), new UIPropertyMetadata(null));

        public ContentControl Content
        {
            get { return (ContentControl)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        ErrorMapingToolViewModel errorMapingToolViewModel;
        /// <summary>
        /// Returns the stored field, which is null when the assigned value was not an
        /// ErrorMapingToolViewModel.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                if(this.errorMapingToolViewModel!=null)
                {
                    return this.errorMapingToolViewModel;
                }
                return null;
            }
            set
            {
                // A value of another type stores null and so also clears the DataContext.
                this.errorMapingToolViewModel = value as ErrorMapingToolViewModel;
                DataContext = this.errorMapingToolViewModel;
            }
        }

        public string HelpKey
        {
            get
            {
                // Depends on ToolModel having been set to a non-null view model.
                return ToolModel.HelpKey;
            }
        }
    }
}
