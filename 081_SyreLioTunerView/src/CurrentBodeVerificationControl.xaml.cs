/*
 * Binds the current Bode verification page to its view model: setting PageModel casts the model,
 * makes it the data context for the XAML bindings, then activates the recorder model it exposes.
 * RecorderContent is a dependency property that holds a recorder view and is null until set.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel;
using SyreLio.Recorder.View;
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.View
{
  /// <summary>
  /// Interaction logic for CurrentBodeVerificationControl.xaml
  /// </summary>
  public partial class CurrentBodeVerificationControl : UserControl, IPageViewWithRecorder
  {
    public static readonly DependencyProperty RecorderContentProperty =
      DependencyProperty.Register("RecorderContent", typeof(RecorderViewExt), typeof(CurrentBodeVerificationControl), new UIPropertyMetadata(null));

    private CurrentBodeVerificationPageVM _pageModel;

    public CurrentBodeVerificationControl()
    {
      InitializeComponent();
    }

    public IPageModel PageModel
    {
      get { return _pageModel; }
      set
      {
        // Any model other than CurrentBodeVerificationPageVM casts to null, so the Model access
        // below throws.
        _pageModel = value as CurrentBodeVerificationPageVM;
        this.DataContext = _pageModel;

        var recorderModel = (_pageModel.Model).RecorderModel;
        // Activation runs on every assignment, not once per control.
        recorderModel.Activate();
      }
    }

    public RecorderViewExt RecorderContent
    {
      get { return (RecorderViewExt)GetValue(RecorderContentProperty); }
      set { SetValue(RecorderContentProperty, value); }
    }
  }
}
