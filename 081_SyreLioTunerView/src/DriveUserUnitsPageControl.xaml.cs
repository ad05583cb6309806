using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for DriveUserUnitsPageControl.xaml
  /// </summary>
  public partial class DriveUserUnitsPageControl : UserControl, ITunerPageView
  {
    private DriveUserUnitsPageVM _pageModel;

    public DriveUserUnitsPageControl()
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
        _pageModel = value as DriveUserUnitsPageVM;
        DataContext = _pageModel;
      }
    }
    #endregion
  }
}
