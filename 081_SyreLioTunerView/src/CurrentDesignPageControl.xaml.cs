/*
 * Hosts a design page in the tree-with-pages UI: setting PageModel binds the view model as data
 * context and activates its recorder model, while RecorderContent holds a recorder view.
 */
namespace SyreLio.Tuner.View
{
  using System.Windows;
  using System.Windows.Controls;
  using SyreLio.Core.UI.WPF.TreeWithPages;
  using SyreLio.Recorder.View;
  using SyreLio.Tuner.Model;
  using SyreLio.Tuner.ViewModel;

  public partial class CurrentDesignPageControl : UserControl, IPageViewWithRecorder, ITunerPageView, IPageView
  {
    private CurrentDesignPageVM _pageModel;

    /// <summary>
    /// Backing store for RecorderContent, so it can be set or bound from XAML; it is null until a
    /// recorder view is assigned.
    /// </summary>
    public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CurrentDesignPageControl), new UIPropertyMetadata(null));

    public CurrentDesignPageControl()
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
        // The value must be a CurrentDesignPageVM, because the as cast yields null for any other
        // type and the next lines use the result.
        _pageModel = value as CurrentDesignPageVM;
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
