/*
 * Shows the current limits page: setting PageModel casts the model to CurrentLimitsPageVM and
 * makes it the data context, so the XAML bindings read from it.
 */
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for CurrentLimitsPageControl.xaml
  /// </summary>
  public partial class CurrentLimitsPageControl : UserControl, ITunerPageView
  {
    private CurrentLimitsPageVM _pageModel;

    public CurrentLimitsPageControl()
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
        _pageModel = value as CurrentLimitsPageVM;
        DataContext = _pageModel;
      }
    }
    #endregion
  }
}
