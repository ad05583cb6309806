using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Recorder.View;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for CommutationPageControl.xaml
  /// </summary>
  public partial class CommutationPageControl : UserControl, IPageViewWithRecorder, ITunerPageView
  {
    /// <summary>
    /// Null until TunerToolView builds the recorder, which it does only while this is null.
    /// </summary>
    public static readonly DependencyProperty RecorderContentProperty =
      DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CommutationPageControl), new UIPropertyMetadata(null));

    private CommutationPageVM _pageModel;

    public CommutationPageControl()
    {
      InitializeComponent();
    }

    public IPageModel PageModel
    {
      get { return _pageModel; }
      set
      {
        // A page model of another type becomes null here and clears the DataContext.
        _pageModel = value as CommutationPageVM;
        DataContext = _pageModel;
      }
    }

    public RecorderViewExt RecorderContent
    {
      get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
      set { SetValue(RecorderContentProperty, value); }
    }
  }
}
