/*
 * Hosts the sensor-calibration page together with its recorder view. When a different page model
 * is set, it becomes the DataContext. If the model has charts, the first three recorder charts
 * then re-announce their XMax and YMax limits, and the recorder model is activated. The control
 * also formats bound values in the current culture.
 */
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;

using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.View
{
    // ------------------------------------------------------------------
    /// <summary>
    /// Interaction logic for SensorCalibrationPageControl.xaml
    /// </summary>
    public partial class SensorCalibrationPageControl :
     UserControl, IPageViewWithRecorder, Model.ITunerPageView
    {
        /// <summary>
        ///  Backing for RecorderContent DependencyProperty
        /// </summary>
        public static readonly DependencyProperty RecorderContentProperty =
            DependencyProperty.Register("RecorderContent",
                typeof(SyreLio.Recorder.View.RecorderViewExt),
                    typeof(SensorCalibrationPageControl),
                        new UIPropertyMetadata(null));

        private ViewModel.SensorCalibrationPageVM  _pageModel;

        //------------------------------------------------------------------------
        public SensorCalibrationPageControl()
        {
            InitializeComponent();
            // WPF bindings format values using the element's Language, which defaults to en-US.
            // Setting it from the current culture after InitializeComponent makes decimal
            // separators and dates follow the user's settings.
            this.Language = XmlLanguage.GetLanguage(
                CultureInfo.CurrentCulture.IetfLanguageTag);
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Core.UI.WPF.TreeWithPages.IPageModel PageModel {
            get {
                return _pageModel;
            }
            set {
                // Assigning the same model again does nothing, so the chart notifications and
                // Activate run only when the model changes.
                if (_pageModel != value) {
                    _pageModel = value as ViewModel.SensorCalibrationPageVM;
                    this.DataContext = _pageModel;

                    if (_pageModel != null && _pageModel.Model != null) {
                        if (_pageModel.HasCharts) {
                            // Raising XMax and then YMax change notifications makes chart axes
                            // bound to them re-read their limits. HasCharts must imply at least
                            // three entries in ChartDataList, or indexes 0 to 2 throw.
                            _pageModel.Model.RecorderModel.DispData.ChartDataList[0].ChartPersistent.NotifyPropertyChanged("XMax");
                            _pageModel.Model.RecorderModel.DispData.ChartDataList[1].ChartPersistent.NotifyPropertyChanged("XMax");
                            _pageModel.Model.RecorderModel.DispData.ChartDataList[2].ChartPersistent.NotifyPropertyChanged("XMax");

                            _pageModel.Model.RecorderModel.DispData.ChartDataList[0].ChartPersistent.NotifyPropertyChanged("YMax");
                            _pageModel.Model.RecorderModel.DispData.ChartDataList[1].ChartPersistent.NotifyPropertyChanged("YMax");
                            _pageModel.Model.RecorderModel.DispData.ChartDataList[2].ChartPersistent.NotifyPropertyChanged("YMax");
                        }
                        // The recorder model is activated whenever the new page model has a Model,
                        // whether or not it has charts.
                        _pageModel.Model.RecorderModel.Activate();
                    }

                }
            }
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public Recorder.View.RecorderViewExt RecorderContent
        {
            get { return (Recorder.View.RecorderViewExt)GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }
        //------------------------------------------------------------------------

    }
    // ------------------------------------------------------------------
}
