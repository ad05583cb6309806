/*
 * Hosts an identification page: assigning PageModel makes its view model the data context and
 * activates that model's recorder, and RecorderContent carries the recorder view shown with it.
 */
namespace SyreLio.Tuner.View
{
  using System.Windows;
  using System.Windows.Controls;
  using SyreLio.Core.UI.WPF.TreeWithPages;
  using SyreLio.Recorder.View;
  using SyreLio.Tuner.Model;
  using SyreLio.Tuner.ViewModel;

  public partial class CurrentIdentificationPageControl : UserControl, IPageViewWithRecorder, ITunerPageView, IPageView
  {
    private CurrentIdentificationPageVM _pageModel;

    /// <summary>
    /// Registers RecorderContent as a dependency property, which lets XAML bind to it; the default
    /// value is null.
    /// </summary>
    public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CurrentIdentificationPageControl), new UIPropertyMetadata(null));

    public CurrentIdentificationPageControl()
    {
      InitializeComponent();
    }

    public SyreLio.Core.UI.WPF.TreeWithPages.IPageModel PageModel
    {
      get
      {
        return _pageModel;
      }

      set
      {
        // Only a CurrentIdentificationPageVM works here, since as gives null for any other page
        // model and the recorder call below reads through it.
        _pageModel = value as CurrentIdentificationPageVM;
        DataContext = _pageModel;
        (_pageModel.Model.RecorderModel).Activate();
      }
    }

    public RecorderViewExt RecorderContent
    {
      get
      {
        return (RecorderViewExt)GetValue(RecorderContentProperty);
      }

      set
      {
        SetValue(RecorderContentProperty, value);
      }
    }
  }
}
