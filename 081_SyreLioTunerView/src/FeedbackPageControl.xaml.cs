/*
 * Shows the feedback page: setting PageModel casts the model to FeedbackPageVM, fills its
 * SensorsVM from CreateSensorVMDictionary, then makes it the data context for the XAML bindings.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tuner.View.Feedback;


namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for FeedbackPageControl.xaml
  /// </summary>
  public partial class FeedbackPageControl : UserControl, ITunerPageView
  {
    private FeedbackPageVM _pageModel;

    public FeedbackPageControl()
    {
      InitializeComponent();

    }

    #region ITunerPageView Members
    public IPageModel PageModel
    {
      get { return _pageModel; }
      set
      {
        _pageModel = value as FeedbackPageVM;
        // Runs before DataContext is set, so the sensors are already present when bindings attach;
        // a model of another type casts to null and throws here.
        _pageModel.SensorsVM = CreateSensorVMDictionary.GetSensorVM();
        DataContext = _pageModel;
      }

    }

    #endregion



  }
}
