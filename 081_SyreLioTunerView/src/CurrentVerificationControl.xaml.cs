/*
 * Shows a verification page: setting PageModel binds that view model as data context and activates
 * its recorder model, while RecorderContent exposes the accompanying recorder view.
 */
namespace SyreLio.Tuner.View
{
  using System.Windows;
  using System.Windows.Controls;
  using SyreLio.Core.UI.WPF.TreeWithPages;
  using SyreLio.Recorder.View;
  using SyreLio.Tuner.Model;
  using SyreLio.Tuner.ViewModel;

  public partial class CurrentVerificationControl : UserControl, IPageViewWithRecorder, ITunerPageView, IPageView
  {
    private CurrentVerificationPageVM _pageModel;

    /// <summary>
    /// Dependency property behind RecorderContent, bindable from XAML and null until a recorder
    /// view is set.
    /// </summary>
    public static readonly DependencyProperty RecorderContentProperty = DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CurrentVerificationControl), new UIPropertyMetadata(null));

    public CurrentVerificationControl()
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
        // Expects a CurrentVerificationPageVM; as returns null for other types, and the data
        // context and recorder activation that follow depend on this field.
        _pageModel = value as CurrentVerificationPageVM;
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
