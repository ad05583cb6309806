/*
 * Shows the current monitor page: setting PageModel casts the model to CurrentMonitorPageVM and
 * makes it the data context, so the XAML bindings read from it.
 */
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for CurrentMonitorPageControl.xaml
  /// </summary>
  public partial class CurrentMonitorPageControl : UserControl, ITunerPageView
  {
    private CurrentMonitorPageVM _pageModel;

    public CurrentMonitorPageControl()
    {
      InitializeComponent();
    }


    #region ITunerPageView Members
    public IPageModel PageModel
    {
      get { return _pageModel; }
      set
      {
        // A model of another type casts to null, which clears the data context.
        _pageModel = value as CurrentMonitorPageVM;
        DataContext = _pageModel;
      }
    }
    #endregion
  }
}
