using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View.AutoTuning
{
  /// <summary>
  /// Interaction logic for AutoTuningPageControl.xaml
  /// </summary>
  public partial class AutoTuningPageControl : UserControl, ITunerPageView
  {
    private AutoTuningPageViewModel _pageModel;

    public AutoTuningPageControl()
    {
      InitializeComponent();
    }

    #region ITunerPageView Members
    public IPageModel PageModel
    {
      get { return _pageModel; }
      set
      {
        // A page model of another type becomes null here and clears the DataContext.
        _pageModel = value as AutoTuningPageViewModel;
        DataContext = _pageModel;
      }
    }
    #endregion
  }
}
