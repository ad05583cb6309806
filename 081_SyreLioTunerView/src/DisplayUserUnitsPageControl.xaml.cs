using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for DisplayUserUnitsPageControl.xaml
  /// </summary>
  public partial class DisplayUserUnitsPageControl : UserControl, ITunerPageView
  {
    private DisplayUserUnitsPageVM _pageModel;

    public DisplayUserUnitsPageControl()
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
        _pageModel = value as DisplayUserUnitsPageVM;
        DataContext = _pageModel;
      }
    }
    #endregion
  }
}
